using Flash.DataModel.Microplate;
using Flash.Features.LowLevel.AutoFocus.Core.Models;

namespace Flash.Features.LowLevel.AutoFocus.Core;

public interface IAutoFocusImageSavingService
{
    void SaveImages(MicroplatePos pos, double bestPosition, FocusFramesCollection focusFramesCollection);
}
