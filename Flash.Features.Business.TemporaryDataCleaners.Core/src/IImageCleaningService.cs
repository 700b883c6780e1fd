using System.Threading.Tasks;

namespace Flash.Features.Business.TemporaryDataCleaners.Core;

public interface IImageCleaningService
{
    Task ForceCleanImagesAsync();

    Task ForceCleanImagesInBtrfsSnapshotAsync();
}
