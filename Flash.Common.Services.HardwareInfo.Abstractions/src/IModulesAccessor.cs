using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;

namespace Flash.Common.Services.HardwareInfo.Abstractions;

/// <summary>
/// The instrument's modules, one property per kind.
/// </summary>
public interface IModulesAccessor
{
    IHandModule HandModule { get; }

    IImagerModule ImagerModule { get; }

    IPrimerRollerModule PrimerRollerModule { get; }

    IBarcodeScannerModule BarcodeScannerModule { get; }

    IDrawerModule[] DrawerModules { get; }

    ITCModule[] ThermoCyclerModules { get; }
}
