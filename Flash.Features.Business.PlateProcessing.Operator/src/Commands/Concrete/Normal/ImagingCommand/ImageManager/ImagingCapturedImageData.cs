/*
 * Carries one captured frame with the file path it will be saved to, the well directory that must
 * exist for that path, and the text metadata to embed in the file.
 */
using System.Collections.ObjectModel;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;

public class ImagingCapturedImageData
{
    public IFrame Frame { get; set; }
    public string ImagePath { get; set; }
    public string WellPath { get; set; }
    public ReadOnlyDictionary<string, string> Metadata { get; set; }

    public override string ToString()
    {
        return "ImagePath_" + ImagePath + "_WellPath_" + WellPath;
    }
}
