namespace Flash.Features.LowLevel.AutoFocus.Abstractions;

/// <summary>
/// One autofocus sample: the hand's Z position and the focus score of the frame taken there.
/// </summary>
public sealed class FocusPoint
{
    public FocusPoint(double z, double focus)
    {
        Z = z;
        Focus = focus;
    }

    public double Z { get; }
    public double Focus { get; }
}
