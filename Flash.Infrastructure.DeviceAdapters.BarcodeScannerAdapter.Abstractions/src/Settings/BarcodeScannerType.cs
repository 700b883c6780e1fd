namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

/// <summary>
/// Scanner kinds, written by name in the settings. The factory names the first five, the settings
/// converter the last five; each name has its own value.
/// </summary>
public enum BarcodeScannerType
{
    ZEBRA_SR_1,
    SR_FAKE_XML,
    KY_BL660M,
    DLMATRIX120,
    DE_2120,
    ZebraOnDemand,
    ZebraContinuous,
    OrchestraFsi,
    SR32,
    DE21
}
