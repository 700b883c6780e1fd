/*
 * Pairs one captured frame with the Z height it was taken at and its focus score; disposing it
 * disposes the frame when present.
 */
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

namespace Flash.Features.LowLevel.AutoFocus.Core.Models;

public class FocusFrame : IDisposable
{
    public FocusFrame(double z, 
        double focus, 
        IFrame frame)
    {
        Frame = frame;
        Z = z;
        Focus = focus;
    }

    public IFrame Frame { get; }
    public double Focus { get; }
    public double Z { get; }

    public void Dispose()
    {
        Frame?.Dispose();
    }
}
