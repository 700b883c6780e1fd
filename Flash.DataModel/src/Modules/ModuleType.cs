namespace Flash.DataModel.Modules;

public enum ModuleType
{
    Module,
    Drawer,
    Hand,
    RoboticHand,
    Gripper,
    ThermoCyclerHand,
    PrimerRoller,
    FlashPrimerRollerModule,
    Cycler,
    Column,
    PCR,
    Imager,
    Imaging,
    Plateloc,
    FlashBarcodeScannerModule,
    V2PlateShuttleModule,
    V2ThermoCyclerModule,
    V2ImagerModule,
    V2PsrModule
}
