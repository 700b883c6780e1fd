namespace Flash.DataModel.Modules;

public enum DrawerModuleState
{
    NotInitialized,
    Initialized,
    NotHomed,
    Homed,
    Ready,
    NotAvailable,
    Activating,
    Ejecting,
    Ejected,
    SlotOutExtended,
    Open,
    OpenedByService,
    OpenedAndFullyRetracted,
    Retracted,
    Retracked,
    PlateInDrawer,
    Fault,
    Faulted,
    Faulty
}
