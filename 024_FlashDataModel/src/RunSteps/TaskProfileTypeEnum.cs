namespace Flash.DataModel.RunSteps;

public enum TaskProfileTypeEnum
{
    Imaging,
    Thermocycling,
    PrimingRolling,
    ImgTasks,
    TcTasks,
    PrTasks
}
