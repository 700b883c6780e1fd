namespace Flash.Module.BarcodeScanner.Abstractions;

/// <summary>
/// Which of the plates the scanner sees at once is meant: the left (first drawer) or the right.
/// </summary>
public enum ScanRegion
{
    Left,
    Right
}
