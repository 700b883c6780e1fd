namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

/// <summary>
/// Barcode scanner models (written by name in the settings). SR_FAKE_XML is the simulator.
/// </summary>
public enum BarcodeScannerType
{
    ZebraOnDemand,
    ZebraContinuous,
    OrchestraFsi,
    SR32,
    DE21,
    ZEBRA_SR_1,
    SR_FAKE_XML,
    KY_BL660M,
    DLMATRIX120,
    DE_2120
}
