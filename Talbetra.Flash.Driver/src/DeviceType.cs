namespace Talbetra.Flash.Driver;

/// <summary>
/// Kinds of instrument devices. The device names equal those of <see cref="InstrumentInterface.eDevice"/>,
/// so <see cref="DeviceTypeHelper"/> converts between both by name; IG1000, IG600, Module and TC are the
/// categories a module reports as bits.
/// </summary>
public enum DeviceType
{
    Unknown = 0,
    Drawer1 = 0x0001,
    Drawer2 = 0x0002,
    HandX = 0x0003,
    HandY = 0x0004,
    HandZ = 0x0005,
    HandGripper = 0x0006,
    Fill = 0x0007,
    PrimingZ = 0x0008,
    PrimingY = 0x0009,
    Cycler1 = 0x000A,
    Cycler2 = 0x000B,
    Clamping1 = 0x000C,
    Clamping2 = 0x000D,
    LedDisk = 0x000E,
    CamDisk = 0x000F,
    LedDriver = 0x0014,
    InstrumentControl = 0x0020,
    IG1000 = 0x0100,
    IG600 = 0x0200,
    Module = 0x0400,
    TC = 0x0800,
}
