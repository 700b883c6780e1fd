namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Other.GripperCommand
{
    public enum GripperTaskType
    {
        Grip,
        UnGrip
    }
}
