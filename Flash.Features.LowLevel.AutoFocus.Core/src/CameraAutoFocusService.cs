/*
 * Finds the hand Z height that gives the sharpest camera image at one microplate position. The
 * hand is first moved in X/Y while the filter, camera and light are set up in parallel. The
 * starting height comes from an already focused adjacent position in the plate map, or else from
 * the hand's current Z. An optional coarse sweep re-centres that start, then a progressive upward
 * sweep scores one frame per step and stops once the score collection reports a peak. Frames go
 * into a per-call field only when saving to disk is on, and every target Z is clamped to the
 * hand's imaging travel limits read once at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flash.Common.Coordinate;
using Flash.Configuration;
using Flash.DataModel.Microplate;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Features.Debugging.ExecutionTimeCounters;
using Flash.Features.LowLevel.AutoFocus.Abstractions;
using Flash.Features.LowLevel.AutoFocus.Abstractions.Settings;
using Flash.Features.LowLevel.AutoFocus.Core.Computers;
using Flash.Features.LowLevel.AutoFocus.Core.Models;
using Flash.Features.LowLevel.AutoFocus.Core.Enums;
using Flash.Helpers.Debugging.ExecutionTimeCounters;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.AutoFocus.Core;

public sealed class CameraAutoFocusService : ICameraAutoFocusService
{
    private readonly ICSWLogger _logger;
    private readonly IHandModule _handModule;
    private readonly IImagerModule _imagerModule;
    private readonly IAutoFocusImageSavingService _imageSavingService;
    private readonly IFocusScoring _focusScoreCalculator;
    private readonly AutoFocusParameters _parameters;

    /// <summary>
    /// Both limits are read once in the constructor, and every computed search height goes through
    /// ClampToHandZTravelRange against them.
    /// </summary>
    private readonly double _minHandZTravel;
    private readonly double _maxHandZTravel;

    /// <summary>
    /// Per-call state: it is non-null only inside DetermineTargetOptimalZPosition when SaveToDisk
    /// is set, and both sweep methods add each scored frame to it when present. Because it is an
    /// instance field, overlapping calls on one instance would share it.
    /// </summary>
    private FocusFramesCollection? _disposableFramesCollection;

    public CameraAutoFocusService(ICSWLogger logger,
        IHardwareInfo hardwareInfo,
        IFocusScoring focusScoreCalculator,
        IAutoFocusImageSavingService imageSavingService,
        AutoFocusParameters parameters)
    {
        _logger = logger;
        _handModule = hardwareInfo.HandModule;
        _imagerModule = hardwareInfo.ImagerModule;
        _imageSavingService = imageSavingService;
        _focusScoreCalculator = focusScoreCalculator;
        _parameters = parameters;
        (_minHandZTravel, _maxHandZTravel) = _handModule.GetZAxisTravelLimitsForImaging();
    }


    /// <summary>
    /// Preparations run first, then an optional coarse range search, then a progressive search. A
    /// failed search throws InvalidDataException, and cancellation throws as soon as it is
    /// observed. plateBestZPositions is only read here.
    /// </summary>
    public FocusPoint DetermineTargetOptimalZPosition(
        MicroplatePos targetPosition,
        Position3D handPosition,
        bool extendSearchRequired,
        IDictionary<MicroplatePos, double> plateBestZPositions,
        IMicroplateReference microplateReference,
        ITimeSubCounterCreator counter,
        CancellationToken cancellationToken)
    {
        // hand has to go near imaging position 
        // (this will set a starting default point for camera settings)
        AutoFocusPreparations(handPosition, counter, cancellationToken);
        // Up, down, left and right neighbours are tried in that order; with none found, the hand's
        // current Z is the start.
        double defaultBestZPosition = GetNeighborBestZPositionOrDefault(
            targetPosition,
            handPosition.Z,
            plateBestZPositions,
            microplateReference);

        double bestZPosition = defaultBestZPosition;

        // Created fresh on each call and disposed and nulled in finally, so frames from one
        // position never leak into the next call.
        _disposableFramesCollection = _parameters.SaveToDisk ? new FocusFramesCollection() : null;
        try
        {
            ProgressiveSearchSettings progressiveSearch = _parameters.ProgressiveSearch;
            FocusPoint bestFocusPoint;
            using (counter.StartSubCounterScope($"AF - Target core {(extendSearchRequired ? " - extended " : string.Empty)}",
                    $"af-target-core{(extendSearchRequired ? "-extended" : string.Empty)}"))
            {
                // Distance below the start height where the progressive sweep begins; it is
                // replaced by the extended shift after a coarse search.
                double positionShift = progressiveSearch.PositionShift;
                // if still not good - make wider + to - search => get rough peak
                if (extendSearchRequired)
                {
                    var searchSettings = _parameters.SearchInRange;
                    bestZPosition = SearchInRange(
                        searchSettings.Range,
                        searchSettings.Step,
                        bestZPosition,
                        cancellationToken).Z;
                    // After a coarse search the start is only a rough peak, so the progressive
                    // sweep begins further below it.
                    positionShift = progressiveSearch.PositionShiftExtended;
                }

                // Example: with bestZ 5.0, shift 0.3 and end shift 0.5, the sweep covers 4.7 up to
                // 5.5, with both ends clamped to travel limits.
                double startPoint = ClampToHandZTravelRange(bestZPosition - positionShift);
                double end = ClampToHandZTravelRange(bestZPosition + progressiveSearch.EndPositionShift);
                // Passing true allows one wider retry if the first samples show a decreasing
                // slope.
                bestFocusPoint = ProgressiveSearch(targetPosition, startPoint, progressiveSearch.Step, end, true, cancellationToken);
                bestZPosition = bestFocusPoint.Z;
                _logger.LogInfoForLogAnalyzer($"Best Focus for {targetPosition} found at: " +
                                              $"{bestFocusPoint.Z}({bestFocusPoint.Focus}), " +
                                              $"search started from {defaultBestZPosition}");
            }

            // save frames
            if (_parameters.SaveToDisk)
            {
                if (_disposableFramesCollection == null)
                {
                    throw new InvalidOperationException("This operation requires images to save, " +
                                                        "shouldn't be called if framesCollection is null");
                }

                // The counter key includes the frame count, so timing entries differ by how many
                // images were written.
                using (counter.StartSubCounterScope("AF - Save images to disk",
                           $"af-save-{_disposableFramesCollection.Frames.Count}-images"))
                {
                    // Frames are saved against the final best Z, not against the start height.
                    _imageSavingService.SaveImages(targetPosition,
                        bestZPosition,
                        _disposableFramesCollection);
                }
            }

            return bestFocusPoint;
        }
        finally
        {
            // Nulling after disposal means later direct calls to SearchInRange see no collection
            // and add nothing.
            _disposableFramesCollection?.Dispose();
            _disposableFramesCollection = null;
        }
    }

    /// <summary>
    /// Sets only binning, exposure and gain; illumination and filter channel are left as they are.
    /// </summary>
    public void SetupCameraForAutoFocus()
    {
        _logger.LogDebug("Set camera setting.");
        _imagerModule.SetCaptureBinning(_parameters.Binning);
        _imagerModule.SetCaptureExposure(_parameters.ExposureTime);
        _imagerModule.SetCaptureGain(_parameters.Gain);        
    }

    public void RotateToAutoFocusFilters()
    {
        _imagerModule.RotateChannelTo(_parameters.AFChannel);
    }

    /// <summary>
    /// Samples every step across zReferencePos ± range, scores each frame, and returns the best
    /// point. It throws InvalidDataException unless the result is a peak, simulation or too few
    /// samples.
    /// </summary>
    public FocusPoint SearchInRange(double range,
        double step,
        double zReferencePos,
        CancellationToken cancellationToken)
    {
        var roughSearchFocusPoints = new FocusPointCollection();

        // Example: with limits 0–10, reference 0.5 and range 1, the sweep runs from 0 (clamped) to
        // 1.5.
        double startPoint = ClampToHandZTravelRange(zReferencePos - range);
        double end = ClampToHandZTravelRange(zReferencePos + range);


        // The end is inclusive. Reference 5, range 1 and step 0.25 give nine samples, from 4
        // through 6.
        for (double currentRoughSearch = startPoint;
             currentRoughSearch <= end;
             currentRoughSearch += step)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Only Z is set in these coordinates; X/Y were positioned during preparations.
            _handModule.MoveTo(new Coordinates { [Axis.Z] = currentRoughSearch });
            IFrame f = CaptureAfImage();
            double snap = _focusScoreCalculator.GetFocusScore(f);
            roughSearchFocusPoints.Add(new FocusPoint(currentRoughSearch, snap));

            // The frame is recorded with its height and score only when saving is active for this
            // call.
            _disposableFramesCollection?.Add(new FocusFrame(currentRoughSearch, snap, f));
           f.Dispose();
        }

        // look closer to z-focus
        FocusPoint roughBestFocusPoint = roughSearchFocusPoints.GetBestFocusPoint(out BestFocusResult result);
        _logger.LogInfo($"Search in range result: {result} => roughBestFocusZ {roughBestFocusPoint.Z}({roughBestFocusPoint.Focus})");
        // NotEnoughSamples is accepted, so a range too narrow for peak detection still returns the
        // collection's best point rather than failing.
        switch (result)
        {
            case BestFocusResult.PeakDetected:
            case BestFocusResult.SimulationDetected:
            case BestFocusResult.NotEnoughSamples:
            {
                break;
            }
            default:
            {
                throw new InvalidDataException(
                    $"Extended focus searching has problem with establish middle way best point position: {result}");
            }
        }

        _logger.LogDebug($"Rough search in range: {string.Join(' ', roughSearchFocusPoints.FocusPoints.Select(s=> $" {s.Z}({s.Focus}) "))}");
        return roughBestFocusPoint;
    }
    
    
    /// <summary>
    /// Runs four setup jobs in parallel and blocks until all finish. Any job's exception reaches
    /// the caller through Task.WaitAll unless cancellation was requested, in which case it is
    /// logged and dropped.
    /// </summary>
    private void AutoFocusPreparations(Position3D handPosition,
        ITimeSubCounterCreator creator,
        CancellationToken cancellationToken)
    {
        var durationOfExposure = _parameters.ExposureTime;
        var rotationFlag = _parameters.RotationFlag;
        var binning = _parameters.Binning;
        var gain = _parameters.Gain;
        var lightSourcePower = _parameters.IlluminationPower;
        // Only X and Y are set here; the Z sweep comes later in the search methods.
        var imagingPos = new Coordinates
        {
            [Axis.X] = handPosition.X,
            [Axis.Y] = handPosition.Y,
        };

        cancellationToken.ThrowIfCancellationRequested();
        using (DisposableTimeCounter preparationCounter =
               creator.StartSubCounterScope("AF - Preparation", "af-target-preparation"))
        {
            // The jobs touch separate devices: hand motion, filter wheel, camera settings and LED
            // power. A token cancelled before a job starts makes WaitAll throw with a cancelled
            // task.
            Task[] tasks =
            {
                Task.Run(() =>
                {
                    try
                    {
                        using (preparationCounter.StartSubCounterScope($"AF - Move hand to x,y: ({handPosition.X},{handPosition.Y})"))
                        {
                            _handModule.MoveTo(imagingPos);
                        }
                    }
                    catch (Exception e) when (cancellationToken.IsCancellationRequested)
                    {
                        _logger.LogWarn($"An error occurred while moving hand. " +
                                        $"Ignore an error because of operation has been canceled. Error: {e}");
                    }
                }, cancellationToken),
                Task.Run(() =>
                {
                    try
                    {
                        using (preparationCounter.StartSubCounterScope("AF - Rotate filters"))
                        {
                            RotateToAutoFocusFilters();
                        }
                    }
                    catch (Exception e) when (cancellationToken.IsCancellationRequested)
                    {
                        _logger.LogWarn($"An error occurred while rotating filter for AF. " +
                                        $"Ignore an error because of operation has been canceled. Error: {e}");
                    }
                }, cancellationToken),
                Task.Run(() =>
                {
                    try
                    {
                        using (preparationCounter.StartSubCounterScope("AF - Setup camera parameters"))
                        {
                            _imagerModule.SetupCameraParameters(
                                gain,
                                durationOfExposure,
                                rotationFlag,
                                binning,
                                lightSourcePower, 
                                false);
                        }
                    }
                    catch (Exception e) when (cancellationToken.IsCancellationRequested)
                    {
                        _logger.LogWarn($"An error occurred while setting up camera parameters. " +
                                        $"Ignore an error because of operation has been canceled. Error: {e}");
                    }
                }, cancellationToken),
                Task.Run(() =>
                {
                    try
                    {
                        using (preparationCounter.StartSubCounterScope("AF - Setup LED source power"))
                        {
                            // the rest of LED power settings must be performed only
                            // if it hasn't been set in SetupCameraParameters method
                            _imagerModule.SetLightSourcePower(lightSourcePower, false);
                        }
                    }
                    catch (Exception e) when (cancellationToken.IsCancellationRequested)
                    {
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            throw;
                        }
                        
                        _logger.LogWarn($"An error occurred while setting up LED power to {lightSourcePower}%. " +
                                        $"Ignore an error because of operation has been canceled. Error: {e}");
                    }
                }, cancellationToken),
            };

            Task.WaitAll(tasks);
            // Covers cancellation that arrived while jobs swallowed their errors, so the search
            // never starts on a cancelled operation.
            cancellationToken.ThrowIfCancellationRequested();
        }
    }


    /// <summary>
    /// Walks upward from startPoint, re-evaluating all samples after each capture, and returns as
    /// soon as a peak or simulation is reported. A decreasing slope triggers one retry from a lower
    /// start; otherwise it throws InvalidDataException.
    /// </summary>
    private FocusPoint ProgressiveSearch(MicroplatePos targetPosition,
        double startPoint,
        double step,
        double emergencyEnd,
        bool recursionEnable,
        CancellationToken cancellationToken)
    {
        _logger.LogDebug($"{(recursionEnable ? string.Empty : "recursion")} Progressive search start: form {startPoint} to emergencyEnd {emergencyEnd}  with step {step}");
        var search = new FocusPointCollection();
        
        // The end is exclusive, unlike SearchInRange; exhausting the range without a peak falls
        // through to the final throw.
        for (double checkZ = startPoint;
             checkZ < emergencyEnd;
             checkZ += step)
        {
            cancellationToken.ThrowIfCancellationRequested();
            _handModule.MoveTo(new Coordinates { [Axis.Z] = checkZ });
            IFrame frame = CaptureAfImage();
            double checkFocus = _focusScoreCalculator.GetFocusScore(frame);
            search.Add(new FocusPoint(checkZ, checkFocus));

            _disposableFramesCollection?.Add(new FocusFrame(checkZ, checkFocus, frame));
            frame.Dispose();
            
            // Evaluated on the whole collection so far, so the decision can change with every new
            // sample.
            FocusPoint bestFocusPoint = search.GetBestFocusPoint(out BestFocusResult result);
            // These three results, and any result not listed, keep the loop sampling upward.
            switch (result)
            {
                case BestFocusResult.FailNotInitialized:
                case BestFocusResult.NotEnoughSamples:
                case BestFocusResult.IncreasingSlope:
                {
                    _logger.LogDebug($"{(recursionEnable ? string.Empty : "recursion")} " +
                                     $"CON progressive search checking z={checkZ}: {result}.  samples count {search.FocusPoints.Count} ");
                    break;
                }
                case BestFocusResult.PeakDetected:
                case BestFocusResult.SimulationDetected:
                {
                    _logger.LogDebug($"{(recursionEnable ? string.Empty : "recursion")} " +
                                     $"END progressive search checking z={checkZ}: {result}.  samples count {search.FocusPoints.Count} ::  focusPoints: {string.Join(' ', search.FocusPoints.OrderByDescending(s=>s.Focus).Take(3).Select(s => $" {s.Z}({s.Focus}) "))}");
                    return bestFocusPoint;
                }
                case BestFocusResult.DecreasingSlope:
                {
                    _logger.LogDebug($"{(recursionEnable ? string.Empty : "recursion")} " +
                                     $"EXP progressive search checking z={checkZ}: {result}.  samples count {search.FocusPoints.Count} ::  focusPoints: {string.Join(' ', search.FocusPoints.OrderByDescending(s=>s.Focus).Take(3).Select(s => $" {s.Z}({s.Focus}) "))}");
                    // Example: startPoint 4.7, extended shift 1.0 and end shift 0.5 retry from 3.7
                    // to 5.2. The retry builds a new sample collection, and with recursion off it
                    // cannot retry again.
                    if (recursionEnable)
                    {
                        ProgressiveSearchSettings progressiveSearchSettings = _parameters.ProgressiveSearch;
                        double newStartPoint = ClampToHandZTravelRange(startPoint - progressiveSearchSettings.PositionShiftExtended);
                        double newEnd = ClampToHandZTravelRange(startPoint + progressiveSearchSettings.EndPositionShift);
                        bestFocusPoint = ProgressiveSearch(targetPosition, newStartPoint,
                            progressiveSearchSettings.Step, newEnd, false, cancellationToken);
                        return bestFocusPoint;
                    }

                    _logger.LogWarn($"Slope decreasing for {targetPosition}. End searching.{(recursionEnable ? string.Empty : "recursion")} progressive search could not detect peak. ::  focusPoints: {string.Join(' ', search.FocusPoints.OrderByDescending(s=>s.Focus).Take(3).Select(s => $" {s.Z}({s.Focus}) "))}");
                    
                    // A decreasing slope inside the retry ends the search with no result.
                    throw new InvalidDataException(
                        $"Unable to find best Z position for {targetPosition} slope decreasing" +
                        $"{(recursionEnable ? string.Empty : "recursion")} progressive search could not detect peak. ::  " +
                        $"focusPoints: {string.Join(' ', search.FocusPoints.OrderByDescending(s=>s.Focus).Take(3).Select(s => $" {s.Z}({s.Focus}) "))}");
                }
            }
        }

        // Reached when the sweep passes emergencyEnd before any peak is reported.
        throw new InvalidDataException(
            $"Unable to find best Z position for {targetPosition} slope decreasing" +
            $"{(recursionEnable ? string.Empty : "recursion")} progressive search could not detect peak. ::  " +
            $"focusPoints: {string.Join(' ', search.FocusPoints.OrderByDescending(s=>s.Focus).Take(3).Select(s => $" {s.Z}({s.Focus}) "))}");
    }



    /// <summary>
    /// Capture settings are passed on every call rather than relying on camera state. The caller
    /// owns the returned frame and disposes it after scoring.
    /// </summary>
    private IFrame CaptureAfImage()
    {
        _imagerModule.CaptureImage(out IFrame frame,
            _parameters.Gain,
            _parameters.ExposureTime,
            _parameters.RotationFlag,
            _parameters.Binning,
            _parameters.IlluminationPower);
        
        return frame;
    }

    /// <summary>
    /// Checks the four adjacent positions' stored best Z, in the order up, down, left, right, and
    /// returns the first one found. Up and down change only WellRow, so SectionRow and SectionCol
    /// stay the same.
    /// </summary>
    private double GetNeighborBestZPositionOrDefault(MicroplatePos targetPosition,
        double defaultBestZPosition,
        IDictionary<MicroplatePos, double> plateBestZPositions,
        IMicroplateReference microplateReference)
    {
        var up = new MicroplatePos(targetPosition.WellRow - 1, targetPosition.WellCol,
            targetPosition.SectionRow, targetPosition.SectionCol);
        if (plateBestZPositions.TryGetValue(up, out double neighbourUpZ))
        {
            _logger.LogDebug($"for {targetPosition} taken from column(Up): {up} => {neighbourUpZ}");
            return neighbourUpZ;
        }

        var down = new MicroplatePos(targetPosition.WellRow + 1, targetPosition.WellCol,
            targetPosition.SectionRow, targetPosition.SectionCol);
        if (plateBestZPositions.TryGetValue(down, out double neighbourDownZ))
        {
            _logger.LogDebug($"for {targetPosition} taken from column(Down): {down} => {neighbourDownZ}");
            return neighbourDownZ;
        }

        var plateSections = microplateReference.ColDefinition.Sections;
        // Left steps back one section and crosses into the previous well when at section 0.
        // Example: Sections 3, WellCol 5, SectionCol 0 gives WellCol 4, SectionCol 2. With one
        // section it is simply WellCol 4, SectionCol 0.
        var left = new MicroplatePos(targetPosition.WellRow, 
            (plateSections == 1 || targetPosition.SectionCol == 0) ? targetPosition.WellCol - 1 : targetPosition.WellCol, 
            targetPosition.SectionRow,
            (plateSections == 1) ? 0 : (targetPosition.SectionCol == 0)? plateSections - 1 : targetPosition.SectionCol - 1);
        if (plateBestZPositions.TryGetValue(left, out double neighbourLeftZ))
        {
            _logger.LogDebug($"for {targetPosition} taken from row(Left): {left} => {neighbourLeftZ}");
            return neighbourLeftZ;
        }

        // Right mirrors left. Example: Sections 3, WellCol 5, SectionCol 2 gives WellCol 6,
        // SectionCol 0, while SectionCol 1 gives WellCol 5, SectionCol 2.
        var right = new MicroplatePos(targetPosition.WellRow, 
            (plateSections == 1 || targetPosition.SectionCol == plateSections - 1) ? targetPosition.WellCol + 1 : targetPosition.WellCol, 
            targetPosition.SectionRow,
            (plateSections == 1) ? 0 : (targetPosition.SectionCol == plateSections - 1) ? 0 : targetPosition.SectionCol + 1);
        if (plateBestZPositions.TryGetValue(right, out double neighbourRightZ))
        {
            _logger.LogDebug($"for {targetPosition} taken from row(Right): {right} => {neighbourRightZ}");
            return neighbourRightZ;
        }

        _logger.LogDebug($"for {targetPosition} taken from default: {defaultBestZPosition}");
        return defaultBestZPosition;
    }

    /// <summary>
    /// Example with limits 0–10: −1 becomes 0 and 12 becomes 10, and the result then goes through
    /// ToPrecisionOfPositionDouble(3).
    /// </summary>
    private double ClampToHandZTravelRange( double zPoint)
    {
        return Math.Max(_minHandZTravel, Math.Min(zPoint, _maxHandZTravel)).ToPrecisionOfPositionDouble(3);
    }
}
