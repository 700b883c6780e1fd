using System.Threading.Tasks;

namespace Flash.Features.Business.TemporaryDataCleaners.Abstractions;

public interface IImageCleaningService
{
    Task ForceCleanImagesAsync();

    Task ForceCleanImagesInBtrfsSnapshotAsync();
}
