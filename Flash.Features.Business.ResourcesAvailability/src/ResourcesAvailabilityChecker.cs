using System;
using System.Linq;
using Flash.Features.Business.ResourcesAvailability.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.ResourcesAvailability;

/// <summary>
/// Compares the free space of the disk the service runs from with the space the images of every stored plate need.
/// </summary>
public sealed class ResourcesAvailabilityChecker : IResourcesAvailabilityChecker
{
    internal const long BytesNeededPerPlate = 1024L * 1024 * 1024;

    private readonly IFlashPlateInfoRepository _flashPlateInfoRepository;
    private readonly ICSWLogger _logger;

    public ResourcesAvailabilityChecker(IFlashPlateInfoRepository flashPlateInfoRepository, ICSWLogger logger)
    {
        _flashPlateInfoRepository = flashPlateInfoRepository;
        _logger = logger;
    }

    public bool HasFreeDiskSpaceToRunAllPlates()
    {
        if (!Talbetra.Flash.Common.Utils.GetAvailableDiskSpace(AppContext.BaseDirectory, out var freeBytes))
        {
            _logger.LogError($"Cannot read free disk space of {AppContext.BaseDirectory}.");
            return false;
        }

        var plates = _flashPlateInfoRepository.GetAllPlateInfosWithLocalization().Count();
        return freeBytes >= (ulong)(Math.Max(plates, 1) * BytesNeededPerPlate);
    }
}
