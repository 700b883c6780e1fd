namespace Flash.Features.LowLevel.ImagingPosition.Abstractions.Settings;

public class HandCameraTuningCorner
{
    public double PlateX { get; set; }
    public double PlateY { get; set; }
    public double HandX { get; set; }
    public double HandY { get; set; }
    public double HandZ { get; set; }

    public override string ToString() => $"plate ({PlateX}, {PlateY}) hand ({HandX}, {HandY}, {HandZ})";
}
