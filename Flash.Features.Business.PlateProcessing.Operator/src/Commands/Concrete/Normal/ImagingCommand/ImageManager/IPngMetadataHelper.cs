using System.Collections.Generic;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;

public interface IPngMetadataHelper
{
    void InsertMetadata(string path, IReadOnlyDictionary<string, string> metadata);

    IReadOnlyDictionary<string, string> ReadMetadata(string path);
}
