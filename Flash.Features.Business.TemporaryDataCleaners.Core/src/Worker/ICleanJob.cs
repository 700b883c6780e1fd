using System.Threading;

namespace Flash.Features.Business.TemporaryDataCleaners.Core.Worker;

/// <summary>
/// One cleaning job run by <see cref="TemporaryDataCleanerWorker"/> at each scheduled clean.
/// </summary>
public interface ICleanJob
{
    void StartClean(CancellationToken cancellationToken);
}
