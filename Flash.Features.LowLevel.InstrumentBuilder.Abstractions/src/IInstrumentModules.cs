using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;

namespace Flash.Features.LowLevel.InstrumentBuilder.Abstractions;

/// <summary>
/// The instrument's modules, built once from their settings.
/// </summary>
public interface IInstrumentModules
{
    IHandModule Hand { get; }

    IImagerModule Imager { get; }

    IBarcodeScannerModule BarcodeScanner { get; }

    IPrimerRollerModule PrimerRoller { get; }

    ITCModule[] TCModules { get; }

    IDrawerModule[] Drawers { get; }
}
