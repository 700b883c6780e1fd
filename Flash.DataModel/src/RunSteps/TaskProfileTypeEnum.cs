namespace Flash.DataModel.RunSteps;

public enum TaskProfileTypeEnum
{
    Imaging,
    Thermocycling,
    PrimingRolling,
    ImgTasks = Imaging,
    TcTasks = Thermocycling,
    PrTasks = PrimingRolling
}
