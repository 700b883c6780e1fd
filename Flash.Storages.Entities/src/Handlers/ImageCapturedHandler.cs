using System.IO.Compression;
using Flash.DataModel.Database.Enums;
using Flash.DataModel.EventArguments;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Messages;
using Flash.Storages.Entities.Models;
using Flash.Storages.Entities.Repositories.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;

namespace Flash.Storages.Entities.Handlers;

/// <summary>
/// Queues a captured well for the Suite: zips the well's image folder beside it and queues its upload
/// (Path = the zip, Parameter1 = canonical path plate/run step/well zip, Parameter2 = position = well index).
/// A failure is logged, not thrown at the imaging command.
/// </summary>
internal class ImageCapturedHandler : IMessageHandler<ImageCapturedMessage<ImageCapturedData>>
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ICSWLogger _logger;

    public ImageCapturedHandler(IServiceScopeFactory scopeFactory, ICSWLogger logger)
    {
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    public async Task Handle(ImageCapturedMessage<ImageCapturedData> notification, CancellationToken cancellationToken)
    {
        var data = notification.Data;
        try
        {
            var folder = Path.TrimEndingDirectorySeparator(data.PathFolder);
            var zip = folder + ".zip";
            ZipFile.CreateFromDirectory(folder, zip, CompressionLevel.Optimal, includeBaseDirectory: true);

            using var scope = _scopeFactory.CreateScope();
            var plateId = await scope.ServiceProvider.GetRequiredService<IFlashPlateRepository>().GetFlashPlateId(data.PlateUuid) ??
                          throw new InvalidOperationException("Plate " + data.PlateUuid + " not found in DB!");
            await scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>().CreateAsync(new SynchronizationTask
            {
                FlashPlateId = plateId,
                SynchronizationActivity = SynchronizationActivityEnum.UploadImage,
                SynchronizationStatus = SynchronizationStatusEnum.Queued,
                RunStepId = data.RunStepIdx,
                Path = zip,
                Parameter1 = string.Join('/', data.PlateUuid, Path.GetFileName(Path.GetDirectoryName(folder)), Path.GetFileName(zip)),
                Parameter2 = data.WellIndex.ToString()
            });
            _logger.LogDebug($"Image upload of plate {data.PlateBarcode} well {data.WellIndex} queued: {zip}");
        }
        catch (Exception e)
        {
            _logger.LogError($"Image upload of plate {data.PlateBarcode} ({data.PlateUuid}) well {data.WellIndex} not queued", e);
        }
    }
}
