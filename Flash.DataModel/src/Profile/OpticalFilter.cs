namespace Flash.DataModel.Profile;

/// <summary>
/// Excitation (LED) and emission (camera) filters, written by name in the configuration and the profiles.
/// </summary>
public enum OpticalFilter
{
    Unknown,
    None,
    Empty,
    Invalid,
    CameraFilterNone,
    LedFilterNone,
    FAM,
    HEX,
    ROX,
    Cy5,
    Cy5_5
}
