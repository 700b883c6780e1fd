using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

namespace Flash.Features.LowLevel.AutoFocus.Core.Computers;

public interface IFocusScoring
{
    double GetFocusScore(IFrame frame);
}
