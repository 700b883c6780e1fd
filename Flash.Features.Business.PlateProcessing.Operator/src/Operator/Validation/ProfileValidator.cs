/*
 * Checks a run step against the instrument's configured limits before it is run, returning Success
 * or the code for the first rule broken. The public Validate dispatches on the step type to a
 * private overload. Priming/rolling and imaging steps are checked against the plate reference and
 * feature limits read from the cache service, while thermocycling steps go to the TC compatibility
 * checker once per thermocycler module. The priming/rolling and imaging overloads first fail fast
 * if their module is in an error state, and their range tests use IsWithinLimitWithMsg so the out
 * text can carry min, max and the offending value into the debug log.
 */
using Flash.Common.ServiceResponse;
using Flash.Common.Instrument;
using Flash.Configuration;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.DataModel.Microplate;
using Flash.DataModel.Modules;
using Flash.DataModel.Profile;
using Flash.DataModel.RunSteps;
using Flash.Module.Common;
using Flash.Module.Common.States;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Talbetra.Flash.Common.Logger;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Features.Business.PlateProcessing.Operator.Operator.Validation;

public class ProfileValidator : IProfileValidator
{
    private readonly ICacheService _cacheService;
    private readonly ITcCompatibilityChecker _tcCompatibilityChecker;
    private readonly ICSWLogger _logger;
    private readonly IModule<ModuleState> _imagerModule;
    private readonly IModule<PrimerRollerModuleState> _primerRollerModule;
    /// <summary>
    /// A thermocycling step passes if any one of these modules accepts it.
    /// </summary>
    private readonly IModule<TCModuleState>[] _thermoCyclerModules;

    /// <summary>
    /// Only TCModules is checked for null here; a null array throws ArgumentNullException at
    /// construction.
    /// </summary>
    public ProfileValidator(IInstrumentModules instrumentModules, ICSWLogger logger, ICacheService cacheService, ITcCompatibilityChecker tcCompatibilityChecker )
    {
        _primerRollerModule = instrumentModules.PrimerRoller;
        _thermoCyclerModules = instrumentModules.TCModules ?? throw new ArgumentNullException(nameof(instrumentModules.TCModules));
        _imagerModule = instrumentModules.Imager;
        _logger = logger;
        _cacheService = cacheService;
        _tcCompatibilityChecker = tcCompatibilityChecker;
    }

    /// <summary>
    /// Both settings properties call the cache service on every access rather than holding a
    /// snapshot, so each validation sees the configuration cached at that moment.
    /// </summary>
    private InstrumentSettingsJson InstrumentSettings => _cacheService.GetInstrumentSettingsJson();
    private SystemFeatureConfigJson SystemFeature => _cacheService.GetSystemFeatureConfig();

    /// <summary>
    /// Compares by absolute difference strictly below the threshold: 1.0 and 1.000001 count as
    /// equal at the default 0.00001, while a difference of exactly the threshold does not.
    /// </summary>
    public static bool AreEqual(float val1, float val2, float threshold = 0.00001f)
	{
        return Math.Abs(val1 - val2) < threshold;
    }

    /// <summary>
    /// Each branch fills reason alongside the code. A step type other than the three handled throws
    /// NotSupportedException before anything is logged.
    /// </summary>
    public ServiceResponseCode Validate(RunStepBase runStep, IMicroplateReference microplateReference)
    {
        ServiceResponseCode res;
        string reason;
        switch (runStep)
        {
            case PrimeAndRollRunStep primeAndRollRunStep:
                res = Validate(primeAndRollRunStep,microplateReference,out reason);
                break;
            case ThermocycleRunStep thermocycleRunStep:
                res = Validate(thermocycleRunStep, out reason);
                break;
            case ImagingRunStep imagingRunStep:
                res = Validate(imagingRunStep, microplateReference, out reason);
                break;
            default:
                throw new NotSupportedException();
        }
        
        _logger.LogDebug($"{runStep.GetType()},result={res},detail={reason}");
        return res;
    }
    /// <summary>
    /// Inclusive at both ends, so a value equal to min or max is accepted.
    /// </summary>
    private static bool IsWithinLimit(float min, float max, float value)
    {
        return min <= value && value <= max;
    }
    /// <summary>
    /// On failure msg states the bounds and the value; on success it is reset to empty so earlier
    /// text does not linger.
    /// </summary>
    private static bool IsWithinLimitWithMsg(float min, float max,float value,out string msg)
    {
        var res = IsWithinLimit(min,max,value);
        if (!res)
        {
            msg = $"min={min},max={max},value={value}";
            return false;
        }

        msg=String.Empty;
        return true;
    }
    private ServiceResponseCode Validate(PrimeAndRollRunStep runStep, IMicroplateReference microplateReference,out string msg)
    {
        msg = string.Empty;
        // An error-state module without a specific error code is mapped to the generic
        // PrimingRollingFailed; otherwise the module's own code is passed through.
        if (_primerRollerModule.CurrentState == PrimerRollerModuleState.Error)
        {
            return (_primerRollerModule.ErrorCode == ServiceResponseCode.Success ? ServiceResponseCode.PrimingRollingFailed : _primerRollerModule.ErrorCode);
        }
        // Both definitions are required because their filling offsets are compared below.
        if (microplateReference?.ColDefinition == null || microplateReference?.RowDefinition == null)
        {
            return ServiceResponseCode.PlateProfileNoRowColDefs;
        }
        var prc =  SystemFeature.PrimingRollingFeature;

        // The plate's filling offsets must equal the configured priming offsets within AreEqual's
        // tolerance, not merely fall in a range.
        if (!AreEqual(prc.OffsetFillRow, microplateReference.RowDefinition.OffsetFilling)
            || !AreEqual(prc.OffsetFillCol, microplateReference.ColDefinition.OffsetFilling))
        {
            msg = $"row supported:{prc.OffsetFillRow},requested:{microplateReference.RowDefinition.OffsetFilling}|col supported:{prc.OffsetFillCol},requested:{microplateReference.ColDefinition.OffsetFilling}";
            return ServiceResponseCode.PrimingRollingFailedInvalidRowColOffsetFilling;
        }
        // The step's VelocityProfile is matched against each profile Uuid ignoring case, taking
        // the first hit. A missing profile and a profile without waypoints both give the not-found
        // code.
        var selectedVelocityProfile = microplateReference.VelocityProfiles.Find(e=>e.Uuid.Equals(runStep.VelocityProfile,StringComparison.OrdinalIgnoreCase));
        var velocityWaypointsToMove = selectedVelocityProfile?.Waypoints;
        
        if (velocityWaypointsToMove is null)
        {
           return ServiceResponseCode.PrimingRollingFailedVelocityProfileIsNotFound;
                
        }
        // Each waypoint is checked for position, then velocity, then acceleration; the first value
        // outside its inclusive limits decides the code. An empty waypoint list passes.
        foreach (var waypointItem in velocityWaypointsToMove)
        {
            if (!IsWithinLimitWithMsg(prc.MinPrimePos,prc.MaxPrimePos,waypointItem.Position, out msg))
            {
                return ServiceResponseCode.PrimingRollingFailedPositionOutOfRange;
            }
            if (!IsWithinLimitWithMsg(prc.MinPrimeVel,prc.MaxPrimeVel,waypointItem.Velocity,out msg))
            {
                return ServiceResponseCode.PrimingRollingFailedVelocityOutOfRange;
            }
            if (!IsWithinLimitWithMsg(prc.MinPrimeAcc,prc.MaxPrimeAcc,waypointItem.Acceleration,out msg))
            {
                return ServiceResponseCode.PrimingRollingFailedAccelerationOutOfRange;
            }
        }
        msg=String.Empty;
        return ServiceResponseCode.Success;
    }

    private ServiceResponseCode Validate(ThermocycleRunStep runStep,out string msg)
    {
        msg = String.Empty;
        
        var validateResult = ServiceResponseCode.Success;
        // Returns on the first module that accepts the cycles. If none does, the code from the
        // last module checked is returned, and msg stays empty because the checker's own text is
        // not passed back.
        foreach (IModule<TCModuleState> tcModule in _thermoCyclerModules)
        {
            validateResult = _tcCompatibilityChecker.CheckTcModuleCapability(runStep.Cycles, tcModule);
            if (validateResult == ServiceResponseCode.Success)
                return ServiceResponseCode.Success;
        }
        return validateResult;
    }
    private ServiceResponseCode Validate(ImagingRunStep runStep, IMicroplateReference microplateReference,out string msg)
    {
        msg = String.Empty;
        if (_imagerModule.CurrentState == ModuleState.Error)
        {
            return (_imagerModule.ErrorCode == ServiceResponseCode.Success ? ServiceResponseCode.ImagingFailed : _imagerModule.ErrorCode);
        }
        if (microplateReference?.ColDefinition == null || microplateReference?.RowDefinition == null)
        {
            return ServiceResponseCode.PlateProfileNoRowColDefs;
        }
        // For imaging, the row and column definitions must also pass their own IsValid check.
        if(!microplateReference.ColDefinition.IsValid() || !microplateReference.RowDefinition.IsValid())
        {
            return ServiceResponseCode.PlateProfileRowColDefsNotProperlySet;
        }

        // The pattern treats a null channel list and an empty one alike.
        if (runStep.ImagingChannels?.Count is null or 0)
        {
            return ServiceResponseCode.ImagingFailedInvalidProfile;
        }

        if (runStep.ReferenceChannelName is null)
        {
            msg = "reference channel was not defined";
            return ServiceResponseCode.ImagingFailedInvalidProfile;
        }
        
        // Limits come from the five-plex imaging feature only when the instrument is set to
        // FivePlex; every other plex type uses the two-plex limits.
        var imgFeature = InstrumentSettings.PlexType == PlexType.FivePlex ? SystemFeature.FivePlex.ImagingFeature : SystemFeature.TwoPlex.ImagingFeature;

      
        // Reference channel names are compared exactly, case included.
        var supportedReferenceChannels = imgFeature.AvailableReferenceFilters.FirstOrDefault(r => r.FilterName == runStep.ReferenceChannelName);

        if (supportedReferenceChannels == null)
        {
            msg = "requested reference channel is not supported";
            return ServiceResponseCode.ImagingFailedReferenceFilterNotSupported;
        }

        foreach (var imagingChannel in runStep.ImagingChannels)
        {
            if (imagingChannel is null)
            {
                return ServiceResponseCode.ImagingFailedInvalidProfile;
            }
            
            if (!IsWithinLimitWithMsg(imgFeature.MinImagingExposure,imgFeature.MaxImagingExposure,imagingChannel.DurationOfExposure,out msg))
            {
                return ServiceResponseCode.ImagingFailedExposureOutOfRange;
            }
            if (!IsWithinLimitWithMsg(imgFeature.MinImagingGain,imgFeature.MaxImagingGain,imagingChannel.Gain,out msg))
            {
                return ServiceResponseCode.ImagingFailedGainOutOfRange;
            }
            // A channel is supported only if one configured filter entry has both the same LED
            // filter and the same camera filter; matching just one of the two is not enough.
            var opticalFilterToCheck = imgFeature.AvailableImagingFilters.ToList();
            if (!opticalFilterToCheck.Any(e=>e.LedFilter == imagingChannel.LedFilter && e.CameraFilter == imagingChannel.CameraFilter))
            {
                msg = $"requested={imagingChannel.Name},available={string.Join(",",opticalFilterToCheck)}";
                return ServiceResponseCode.ImagingFailedImagingFilterNotSupported;
            }
            
            // A channel with neither a camera nor an LED filter is rejected when the reference
            // channel is named REF1, even if that pair is in the available filter list.
            if (imagingChannel is { CameraFilter: OpticalFilter.CameraFilterNone }
                && imagingChannel.LedFilter == OpticalFilter.LedFilterNone
                && runStep.ReferenceChannelName == "REF1"
               )
            {
                msg = $"requested = Led filter: {imagingChannel.LedFilter} Camera filter: {imagingChannel.CameraFilter} is not available for standard reference channel";
                return ServiceResponseCode.ImagingFailedImagingFilterNotSupported;
            }
        }

        return ServiceResponseCode.Success;
    }
}
