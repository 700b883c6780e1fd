namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Other.DrawerCommand
{
    /// <summary>
    /// What a drawer command does: push the drawer out (Eject), pull it in (Retract; the sequencer calls it Open:
    /// once the drawer is in, a plate whose slot the operator found empty is gone), home it.
    /// </summary>
    public enum DrawerTaskType
    {
        Eject,
        Retract,
        Home,
        Open = Retract
    }
}
