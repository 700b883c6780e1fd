/*
 * Gives the imaging estimator its timing values and imaging settings as read-only properties. Each
 * timing property reads the time estimation config through the cache service on every access, so a
 * changed config shows up on the next read. ImagingSettings comes from a separate cached settings
 * lookup, not from the estimation config. Only the cache service reference is stored.
 */
using Flash.Configuration;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.Imaging;

public class ImagingEstimationParameters
{
    private readonly ICacheService _cacheService;

    public ImagingEstimationParameters(ICacheService cacheService)
    {
        _cacheService = cacheService;
    }

    public ImagingSettings ImagingSettings => _cacheService.GetImagingSettings();
    public int StoreToImager => ImagerEstimations.StoreToImager;
    public int RetrieveFromDrawer => ImagerEstimations.RetrieveFromDrawer;
    public int AutoFocusTime => ImagerEstimations.AutoFocusTime;
    public int CaptureSingleImageWithMetadata => ImagerEstimations.CaptureSingleImageWithMetadata;
    public int StoreToDrawer => ImagerEstimations.StoreToDrawer;
    public int CloseTcToAvoidPlateCollision => ImagerEstimations.CloseTcToAvoidPlateCollision;
    public int FirstWellAutoFocusTime => ImagerEstimations.FirstWellAutoFocusTime;
    public int WellImagesSaveTime => ImagerEstimations.WellImagesSaveTime;
    public int PreCaptureSetup => ImagerEstimations.PreCaptureSetup;
    public int ImagingInit => ImagerEstimations.ImagingInit;

    private ImagerEstimations ImagerEstimations => _cacheService.GetTimeEstimationConfigJson().ImagerEstimations;
}
