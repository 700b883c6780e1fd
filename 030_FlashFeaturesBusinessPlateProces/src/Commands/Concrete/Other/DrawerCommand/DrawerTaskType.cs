namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Other.DrawerCommand
{
    /// <summary>
    /// What a drawer command does: push the drawer out (Eject; the sequencer calls it Open), pull it in
    /// (Retract), home it.
    /// </summary>
    public enum DrawerTaskType
    {
        Eject,
        Retract,
        Home,
        Open = Eject
    }
}
