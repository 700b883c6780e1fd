/*
 * Turns the not-completed run steps of the running plates into primer, thermocycler and imaging
 * operation lists, ordered by plate priority and then by step index. BuildSchedule places these on
 * five shared timelines (hand, primer, two thermocyclers, imager) by stepping a clock in 10-second
 * ticks. In-progress operations are placed first, and not-started ones then fill the gaps around
 * them, so each placement sees all earlier occupancy. Each thermocycler placement queues a
 * retrieve that must later occupy the hand. GetEstimatedPlateFinishTime and CreateScheduleLog only
 * read the timelines, so they reflect the last BuildSchedule call.
 */
using System.Text;
using Flash.Common.Instrument;
using Flash.DataModel.Database.Enums;
using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Tasks;
using Flash.Features.Business.TaskRunTimeEstimators.Abstractions;
using Flash.Features.Business.TaskRunTimeEstimators.Core.Models;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.TaskRunTimeEstimators.Core;

public class PlatesScheduleEstimatorService : IPlatesScheduleEstimatorService
{
    /// <summary>
    /// Tick length in seconds for both placement loops. Every start time is a multiple of it,
    /// because ticks are converted with TimeSpan.FromSeconds.
    /// </summary>
    private const int SCHEDULER_RESOLUTION = 10;
    /// <summary>
    /// Read once at construction. Only InstrumentType.Ultra lets the second thermocycler take
    /// operations or appear in the debug chart.
    /// </summary>
    private readonly InstrumentType _instrumentType;
    private readonly ICSWLogger _logger;
    private readonly SchedulerParameters _parameters;
    private readonly TimeLine _handOccupancy;
    private readonly TimeLine _primerOccupancy;
    private readonly TimeLine _thermocycler1Occupancy;
    private readonly TimeLine _thermocycler2Occupancy;
    private readonly TimeLine _imagerOccupancy;
    /// <summary>
    /// Set and read within a single tick of AddNotStartedOperations, to tell whether the TC or IMG
    /// branch placed something and the tick should end.
    /// </summary>
    private bool _operationAdded;
    /// <summary>
    /// Kept after BuildSchedule so the log methods can list plates in the same priority order.
    /// </summary>
    private List<IPlate> _orderedRunningPlates = new();
    /// <summary>
    /// Retrieves waiting to be placed on the hand. It is filled by QueueTcRetrieve and by a
    /// retrieve already running, and drained by both placement phases.
    /// </summary>
    private List<Operation> _tcRetrieves;

    public PlatesScheduleEstimatorService(
        ICSWLogger logger,
        ICacheService cacheService,
        SchedulerParameters scheduleParameters)
    {
        _logger = logger;
        _parameters = scheduleParameters;
        var instrumentSettings = cacheService.GetInstrumentSettingsJson();
        _instrumentType = instrumentSettings.Type;
        _primerOccupancy = new();
        _thermocycler1Occupancy = new();
        _thermocycler2Occupancy = new();
        _imagerOccupancy = new();
        _handOccupancy = new();
        _tcRetrieves = new();
    }

    public void BuildSchedule(IEnumerable<IPlate> runningPlateList, int retrieveInProgressRemainTime = 0)
    {
        // All timelines are cleared on every build, so a schedule never mixes occupancy from a
        // previous call.
        _handOccupancy.Clear();
        _primerOccupancy.Clear();
        _thermocycler1Occupancy.Clear();
        _thermocycler2Occupancy.Clear();
        _imagerOccupancy.Clear();
        // OrderBy is ascending and stable, so the lowest Priority value comes first and equal
        // priorities keep their input order. This order carries into every operation list, which
        // makes First() the highest-priority plate's earliest step.
        _orderedRunningPlates = runningPlateList.OrderBy(p => p.PlateInfo.Priority).ToList();

        if (!_orderedRunningPlates.Any())
        {
            _logger.LogInfo("No plates in progress, no task to schedule.");
            return;
        }

        // ToList materialises the lazy iterator, which lets the phases remove placed operations
        // from these lists. It also means the per-step debug log is written once.
        var prOperations = CreateOperations(TaskProfileTypeEnum.PrTasks, _orderedRunningPlates).ToList();
        var tcOperations = CreateOperations(TaskProfileTypeEnum.TcTasks, _orderedRunningPlates).ToList();
        var imgOperations = CreateOperations(TaskProfileTypeEnum.ImgTasks, _orderedRunningPlates).ToList();

        // Reset here because retrieves queued by the previous build belong to timelines that were
        // just cleared.
        _tcRetrieves = new();
        if (retrieveInProgressRemainTime > 0)
        {
            // The remaining time arrives in milliseconds, unlike the tick clock, which counts
            // seconds.
            var duration = TimeSpan.FromMilliseconds(retrieveInProgressRemainTime);
            _tcRetrieves.Add(new("", 9, 9, duration, false));
            _logger.LogInfo($"Planned operations: retrieve from TC added ({duration}), because retrieve is in progress.");
        }

        _logger.LogInfo($"Planned operations: pr/tc/img: {prOperations.Count}/{tcOperations.Count}/{imgOperations.Count}");

        // In-progress work must be placed before not-started work, because not-started operations
        // are fitted around the occupancy it leaves on the shared timelines.
        AddOperationInProgress(prOperations, tcOperations, imgOperations);
        
        AddNotStartedOperations(prOperations, tcOperations, imgOperations);
        
        LogOperationTimeLines();
    }

    /// <summary>
    /// Returns milliseconds: the latest end the plate reaches on any timeline. For example, if its
    /// last operation ends at 25 minutes on the imager and its hand use ends at 26 minutes, the
    /// result is 1,560,000. A plate with nothing scheduled gets the maximum of whatever the
    /// timelines return for an unknown barcode.
    /// </summary>
    public int GetEstimatedPlateFinishTime(string barcode)
    {
        var allMaxTimes = new int[]
        {
            (int)_handOccupancy.GetMaxTimeSpanForBarcode(barcode).TotalMilliseconds,
            (int)_imagerOccupancy.GetMaxTimeSpanForBarcode(barcode).TotalMilliseconds,
            (int)_thermocycler2Occupancy.GetMaxTimeSpanForBarcode(barcode).TotalMilliseconds,
            (int)_thermocycler1Occupancy.GetMaxTimeSpanForBarcode(barcode).TotalMilliseconds,
            (int)_primerOccupancy.GetMaxTimeSpanForBarcode(barcode).TotalMilliseconds
        };

        return allMaxTimes.Max();
    }

    public string CreateScheduleLog(string optionalMessage = "")
    {
        var log = $"Theoretical plates schedule ({optionalMessage}):";
        // The chart needs at least one occupied timeline; otherwise only the header and a short
        // note are returned.
        if (!_handOccupancy.IsAny && !_imagerOccupancy.IsAny &&
            !_thermocycler2Occupancy.IsAny && !_thermocycler1Occupancy.IsAny && !_primerOccupancy.IsAny)
        {
            return log + " Nothing in schedule.";
        }

        var sb = new StringBuilder(log + Environment.NewLine);

        // The character chart is built only for debug logging. The per-plate totals below are
        // always included.
        if (_logger.IsDebugEnabled)
        {
            // The argument 1 matches the "1 digit = 1min" legend written below.
            var handTimeLine = _handOccupancy.GenerateTimeLineLog(1);
            var imgTimeLine = _imagerOccupancy.GenerateTimeLineLog(1);
            var tc2TimeLine = _thermocycler2Occupancy.GenerateTimeLineLog(1);
            var tc1TimeLine = _thermocycler1Occupancy.GenerateTimeLineLog(1);
            var prTimeLine = _primerOccupancy.GenerateTimeLineLog(1);

            sb.AppendLine($"HND |{handTimeLine}");
            sb.AppendLine($"    |");
            sb.AppendLine($"IMG |{imgTimeLine}");
            if (_instrumentType == InstrumentType.Ultra)
            {
                sb.AppendLine($"TC2 |{tc2TimeLine}");
            }

            sb.AppendLine($"TC1 |{tc1TimeLine}");
            sb.AppendLine($"PR  |{prTimeLine}");
            sb.AppendLine("--------------------------------------------------------------------->");
            sb.AppendLine($"1 digit = {1}min");
        }

        // Each total is the plate's finish time from schedule start, recomputed through
        // GetEstimatedPlateFinishTime.
        sb.AppendLine("Priority ->   Barcode   ->   TotalTime");
        foreach (var plate in _orderedRunningPlates)
        {
            var plateInfo = plate.PlateInfo;
            sb.AppendLine($"{plateInfo.Priority} -> {plateInfo.Barcode} -> {TimeSpan.FromMilliseconds(GetEstimatedPlateFinishTime(plateInfo.Barcode))}");
        }

        return sb.ToString();
    }

    private void AddNotStartedOperations(List<Operation> prOperations, List<Operation> tcOperations,
        List<Operation> imgOperations)
    {
        // The builder is null when debug is off, and every append uses ?. so that tracing costs
        // nothing then.
        StringBuilder sb = _logger.IsDebugEnabled ? new($"Schedule build resolution {SCHEDULER_RESOLUTION}s.{Environment.NewLine}") : null;

        bool canBuild = true;
        var currentTime = 0;
        bool prOpRemain, tcOpRemain, imgOpRemain;
        // A tick places at most one not-started operation, because each placement ends the tick
        // with continue. The remaining flags are read at the top of the tick, so the loop stops
        // only after a tick in which all three lists were already empty.
        do
        {
            prOpRemain = prOperations.Any();
            tcOpRemain = tcOperations.Any();
            imgOpRemain = imgOperations.Any();
            bool isRetrievePending = _tcRetrieves.Any();

            currentTime = currentTime + SCHEDULER_RESOLUTION;
            // No station starts a new operation while the hand is busy, since every placement
            // needs the hand.
            if (!_handOccupancy.IsFree(currentTime, SCHEDULER_RESOLUTION))
            {
                // canBuild limits the trace to one "hand not free" line for each run of busy
                // ticks.
                if (canBuild)
                {
                    sb?.AppendLine($"Time {currentTime} -> hand not free ");
                    canBuild = false;
                }
                continue;
            }

            canBuild = true;
            // PR
            if (prOpRemain && _primerOccupancy.IsFree(currentTime, SCHEDULER_RESOLUTION))
            {
                var prOperation = prOperations.First();
                PlaceOperationInSchedule(currentTime, _primerOccupancy, prOperations, prOperation, _parameters.PrHandBookTime, sb, "pri");
                continue;
            }

            // Cleared so that a value left from an earlier tick cannot end this tick early.
            _operationAdded = false;
           
            // TC Retrieve
            if (isRetrievePending && IsAnyPrTaskFinishedAndWaitingForTc(currentTime, tcOperations))
            {
                var tcRetrieve = _tcRetrieves.First();
                // The plate being retrieved must not be in any module during this tick. Otherwise
                // the attempt is dropped and TC placement is tried instead.
                if (!IsPlateInModuleAtSelectedTime(tcRetrieve.Barcode, currentTime, SCHEDULER_RESOLUTION))
                {
                    // The hand book time is zero because the retrieve itself is the hand
                    // operation, so AddHandOccupancy must not add a second one.
                    PlaceOperationInSchedule(currentTime, _handOccupancy, _tcRetrieves, tcRetrieve, TimeSpan.Zero, sb,
                        "retr");
                    continue;
                }
            }
            
            // TC
            if (tcOpRemain && _handOccupancy.IsFree(currentTime, SCHEDULER_RESOLUTION))
            {
                // TC1 is always tried first. TC2 is used only on Ultra and only when TC1 is busy.
                if (_thermocycler1Occupancy.IsFree(currentTime, SCHEDULER_RESOLUTION))
                {
                    foreach (var op in tcOperations)
                    {
                        // A TC operation is skipped while its plate sits in a module or still has
                        // an earlier step unplaced. The first eligible one in priority order wins.
                        if (IsPlateInModuleAtSelectedTime(op.Barcode, currentTime, SCHEDULER_RESOLUTION) ||
                            !PrerequisitesAreFulfilledForStep(op.Barcode, op.StepIndex, prOperations, tcOperations,
                                imgOperations))
                        {
                            continue;
                        }

                        PlaceOperationInSchedule(currentTime, _thermocycler1Occupancy, tcOperations, op, _parameters.TcHandBookTime, sb,
                            "tc1");
                        // Every thermocycler placement creates a retrieve for the same plate and
                        // step. Plates therefore accumulate hand work that later placements must
                        // fit in.
                        QueueTcRetrieve(op);
                        _operationAdded = true;
                        // The break is required because the placement removed op from the list
                        // being enumerated, and continuing the foreach would throw.
                        break;
                    }
                }
                else if (_instrumentType == InstrumentType.Ultra &&
                         _thermocycler2Occupancy.IsFree(currentTime, SCHEDULER_RESOLUTION))
                {
                    foreach (var op in tcOperations)
                    {
                        if (IsPlateInModuleAtSelectedTime(op.Barcode, currentTime, SCHEDULER_RESOLUTION) ||
                            !PrerequisitesAreFulfilledForStep(op.Barcode, op.StepIndex, prOperations, tcOperations,
                                imgOperations))
                        {
                            continue;
                        }

                        PlaceOperationInSchedule(currentTime, _thermocycler2Occupancy, tcOperations, op, _parameters.TcHandBookTime, sb,
                            "tc2");
                        QueueTcRetrieve(op);
                        _operationAdded = true;
                        break;
                    }
                }

                if (_operationAdded)
                {
                    continue;
                }
            }

            _operationAdded = false;

            // IMG
            if (imgOpRemain && _imagerOccupancy.IsFree(currentTime, SCHEDULER_RESOLUTION) && _handOccupancy.IsFree(currentTime, SCHEDULER_RESOLUTION))
            {
                foreach (var op in imgOperations)
                {
                    if (IsPlateInModuleAtSelectedTime(op.Barcode, currentTime, SCHEDULER_RESOLUTION) ||
                        !PrerequisitesAreFulfilledForStep(op.Barcode, op.StepIndex, prOperations, tcOperations,
                            imgOperations))
                    {
                        continue;
                    }

                    // A pending retrieve is placed on the hand at this tick when its plate is not
                    // in a module. The image then starts after it. For example, at tick 120 with a
                    // 30-second retrieve, the image starts at 150 seconds.
                    if (isRetrievePending)
                    {
                        var reOp = _tcRetrieves.First();

                        if (!IsPlateInModuleAtSelectedTime(reOp.Barcode, currentTime, SCHEDULER_RESOLUTION))
                        {
                            reOp.Start = TimeSpan.FromSeconds(currentTime);
                            op.Start = TimeSpan.FromSeconds(currentTime) + reOp.Duration;
                            _handOccupancy.AddOperation(reOp);
                            _tcRetrieves.Remove(reOp);
                            sb?.AppendLine($"Time {currentTime} -> +ret: {reOp.Barcode}, ");
                        }
                        else
                        {
                            op.Start = TimeSpan.FromSeconds(currentTime);
                        }
                    }

                    else
                    {
                        op.Start = TimeSpan.FromSeconds(currentTime);
                    }
                    
                    _imagerOccupancy.AddOperation(op);
                    // The image book time is the image's own duration, so the hand stays occupied
                    // for the image minus any part already elapsed.
                    AddHandOccupancy(op, op.Duration);
                    // As with TC, removing inside the foreach is why the break below is required.
                    imgOperations.Remove(op);
                    sb?.AppendLine($"Time {currentTime} -> +img: {op.Barcode}, ");
                    _operationAdded = true;
                    break;
                }

                if (_operationAdded)
                {
                    continue;
                }
            }
        } while (prOpRemain || tcOpRemain || imgOpRemain);

        _logger.LogDebug(sb?.ToString() ?? "");
    }


    /// <summary>
    /// Compares each primer operation that GetFinishedOperationTillNow yields for time with the
    /// pending TC operations. For a primer step of index 3, the match is a pending TC step of index
    /// 4 for the same barcode.
    /// </summary>
    private bool IsAnyPrTaskFinishedAndWaitingForTc(int time, List<Operation> tcOperations)
    {
        foreach (var (barcode, stepIndex) in _primerOccupancy.GetFinishedOperationTillNow(time))
        {
            if (tcOperations.Any(o => o.Barcode == barcode && o.StepIndex == stepIndex + 1))
            {
                return true;
            }
        }

        return false;
    }

    private void AddOperationInProgress(List<Operation> prOperations, List<Operation> tcOperations,
        List<Operation> imgOperations)
    {
        // Same pattern as the other phase: trace only when debug logging is on.
        StringBuilder sb = _logger.IsDebugEnabled
            ? new($"Schedule build resolution {SCHEDULER_RESOLUTION}s.{Environment.NewLine}")
            : null;

        var currentTime = 0;
        bool prOpInProgress, tcOpInProgress, imgOpInProgress;
        // Unlike the other phase, one tick can place a primer, a TC, a retrieve and an image
        // operation together. Each station takes its first in-progress operation, so in-progress
        // work starts as early as possible.
        do
        {
            prOpInProgress = prOperations.Any(o => o.InProgress);
            tcOpInProgress = tcOperations.Any(o => o.InProgress);
            imgOpInProgress = imgOperations.Any(o => o.InProgress);
            // Read before this tick's TC placement, so a retrieve queued by a TC placement in this
            // tick is handled on a following tick.
            bool retrieveInProgress = _tcRetrieves.Any();

            currentTime += SCHEDULER_RESOLUTION;

            //PR
            if (prOpInProgress && _primerOccupancy.IsFree(currentTime, SCHEDULER_RESOLUTION))
            {
                var prOperation = prOperations.First(o => o.InProgress);
                PlaceOperationInSchedule(currentTime, _primerOccupancy, prOperations, prOperation, _parameters.PrHandBookTime, sb,
                    "pri_prog");
            }
            
            // TC
            if (tcOpInProgress)
            {
                var tcOperation = tcOperations.First(o => o.InProgress);
                if (_thermocycler1Occupancy.IsFree(currentTime, SCHEDULER_RESOLUTION))
                {
                    PlaceOperationInSchedule(currentTime, _thermocycler1Occupancy, tcOperations, tcOperation, _parameters.TcHandBookTime, sb, "tc1_prog");
                    QueueTcRetrieve(tcOperation);
                }

                else if (_instrumentType == InstrumentType.Ultra &&
                         _thermocycler2Occupancy.IsFree(currentTime, SCHEDULER_RESOLUTION))
                {
                    PlaceOperationInSchedule(currentTime, _thermocycler2Occupancy, tcOperations, tcOperation, _parameters.TcHandBookTime, sb, "tc2_prog");
                    QueueTcRetrieve(tcOperation);
                }
            }

            // RETRIEVE
            if (retrieveInProgress)
            {
                var retrieveOperation = _tcRetrieves.First();
                // The hand book time is zero here too, because the retrieve is itself placed on
                // the hand timeline.
                PlaceOperationInSchedule(currentTime, _handOccupancy, _tcRetrieves, retrieveOperation, TimeSpan.Zero, sb, "retr_prog");
            }

            // IMG
            if (imgOpInProgress && _imagerOccupancy.IsFree(currentTime, SCHEDULER_RESOLUTION) &&
                _handOccupancy.IsFree(currentTime, SCHEDULER_RESOLUTION))
            {
                var imgOperation = imgOperations.First(o => o.InProgress);
                // As in the other phase, the image's hand book time is its own duration.
                PlaceOperationInSchedule(currentTime, _imagerOccupancy, imgOperations, imgOperation, imgOperation.Duration, sb, "img_prog");
            }
        } while (prOpInProgress || tcOpInProgress || imgOpInProgress);

        _logger.LogDebug(sb?.ToString() ?? "");
    }

    /// <summary>
    /// Start must be set before AddHandOccupancy, because the hand operation copies Start. Removing
    /// from operationOrigin is what makes the caller's Any() checks end their loops.
    /// </summary>
    private void PlaceOperationInSchedule(int time, TimeLine destinationTimeLine, List<Operation> operationOrigin, Operation operation, TimeSpan handBookTime, StringBuilder sb, string info)
    {
        operation.Start = TimeSpan.FromSeconds(time);
        destinationTimeLine.AddOperation(operation);
        AddHandOccupancy(operation, handBookTime);
        operationOrigin.Remove(operation);
        sb?.AppendLine($"Time {time} -> +{info}: {operation.Barcode}, ");
    }

    private IEnumerable<Operation> CreateOperations(TaskProfileTypeEnum taskType, List<IPlate> runningPlateList)
    {
        foreach (var plate in runningPlateList)
        {
            foreach (var runStep in plate.RunSteps
                         .Where(s => s.GetTaskProfileType() == taskType && !s.IsCompleted)
                         .OrderBy(r => r.Index))
            {
                // The step counts as in progress for any status other than Idle, Queued or
                // Canceling. In-progress operations are the only ones AddOperationInProgress places.
                var isInProgress = runStep.Status
                    is not (TaskState.Idle or TaskState.Queued or TaskState.Canceling);
                _logger.LogDebug($"added {taskType} operation {plate.PlateInfo.Barcode}, in progress: {isInProgress} ");
                // Duration is the estimated remaining time and AbsoluteDuration the step's total,
                // both converted from milliseconds. AddHandOccupancy uses their difference.
                yield return new(plate.PlateInfo.Barcode, plate.PlateInfo.Priority, runStep.Index,
                    TimeSpan.FromMilliseconds(runStep.EstimatedStepDuration), isInProgress)
                {
                    AbsoluteDuration = TimeSpan.FromMilliseconds(runStep.TotalTimeMillis)
                };
            }
        }
    }

    private void QueueTcRetrieve(Operation tcBaseOperation)
    {
        // Uses the TC step's barcode, priority and index with the configured retrieve time. The
        // retrieve therefore reports against that step in the logs and finish times.
        var op = new Operation(tcBaseOperation.Barcode,
            tcBaseOperation.Priority,
            tcBaseOperation.StepIndex,
            _parameters.TcRetrieveTime,
            false);

        _tcRetrieves.Add(op);
        _logger.LogInfo($"Planned operations: retrieve from TC added for plate {tcBaseOperation.Barcode}, Duration: {op.Duration}.");
    }

    /// <summary>
    /// Adds hand time only for the part of the book time not already covered by the elapsed part of
    /// the step. For example, with a book time of 60 s, an absolute duration of 100 s and a
    /// duration of 70 s, the elapsed part is 30 s and the hand is booked for 30 s from Start. If 60
    /// s or more has elapsed, nothing is added.
    /// </summary>
    private void AddHandOccupancy(Operation baseOperation, TimeSpan estimatedHandBookTime)
    {
        // A zero book time means the caller placed the operation on the hand itself or needs no
        // hand.
        if (estimatedHandBookTime == TimeSpan.Zero)
        {
            return;
        }

        var absOpDurationDif = baseOperation.AbsoluteDuration - baseOperation.Duration;
        if (absOpDurationDif < estimatedHandBookTime)
        {
            var handOperation = new Operation(baseOperation.Barcode, baseOperation.Priority, baseOperation.StepIndex,
                baseOperation.Start, estimatedHandBookTime - absOpDurationDif, false);
            _handOccupancy.AddOperation(handOperation);
        }
    }

    /// <summary>
    /// The hand timeline is left out on purpose. It asks only whether the plate sits in a station
    /// during [time, time + duration).
    /// </summary>
    private bool IsPlateInModuleAtSelectedTime(string barcode, int time, int duration) =>
        _primerOccupancy.IsPlateInProgress(barcode, time, duration) ||
        _thermocycler1Occupancy.IsPlateInProgress(barcode, time, duration) ||
        _thermocycler2Occupancy.IsPlateInProgress(barcode, time, duration) ||
        _imagerOccupancy.IsPlateInProgress(barcode, time, duration);

    /// <summary>
    /// True when none of the three lists still holds an unplaced step of this barcode with a lower
    /// index. Placed operations are removed from the lists, so a step that is placed but still
    /// running passes this check, and IsPlateInModuleAtSelectedTime covers that case.
    /// </summary>
    private bool PrerequisitesAreFulfilledForStep(string barcode, int stepIndex, IEnumerable<Operation> prOperations,
        IEnumerable<Operation> tcOperations, IEnumerable<Operation> imgOperations)
    {
        return !prOperations.Any(o => o.Barcode == barcode && o.StepIndex < stepIndex) &&
               !tcOperations.Any(o => o.Barcode == barcode && o.StepIndex < stepIndex) &&
               !imgOperations.Any(o => o.Barcode == barcode && o.StepIndex < stepIndex);
    }

    private void LogOperationTimeLines()
    {
        _logger.LogInfo("RunningPlates:\n" + string.Join("\n", _orderedRunningPlates.Select(GetPlateDescription)));
    }

    private string GetPlateDescription(IPlate p) =>
        $"{p.PlateInfo.Barcode} => {string.Join(' ', p.RunSteps.Select(s => GetStepDescription(s, p)))}.";

    private string GetStepDescription(RunStepBase s, IPlate p) =>
        $"{s.TaskName}: {s.Status}, {GetTimeLinesForStep(p.PlateInfo.Barcode, s.Index)})  >>  ";

    /// <summary>
    /// Checks the station timelines in the order primer, TC1, TC2, imager and reports the first
    /// match, with the hand operation appended when one exists. Completed steps were never turned
    /// into operations, so they report "Not found".
    /// </summary>
    private string GetTimeLinesForStep(string barcode, int stepId)
    {
        var handOperation = _handOccupancy.GetOperation(barcode, stepId);
        var primerOperation = _primerOccupancy.GetOperation(barcode, stepId);

        if (primerOperation != null)
        {
            return handOperation != null ? $"{primerOperation}(hand:{handOperation})" : $"{primerOperation}";
        }

        var thermocycler1Operation = _thermocycler1Occupancy.GetOperation(barcode, stepId);
        if (thermocycler1Operation != null)
        {
            return handOperation != null ? $"{thermocycler1Operation}(hand:{handOperation})" : $"{thermocycler1Operation}";
        }

        var thermocycler2Operation = _thermocycler2Occupancy.GetOperation(barcode, stepId);
        if (thermocycler2Operation != null)
        {
            return handOperation != null
                ? $"{thermocycler2Operation}(hand:{handOperation})"
                : $"{thermocycler2Operation}";
        }

        var imageOperation = _imagerOccupancy.GetOperation(barcode, stepId);
        if (imageOperation != null)
        {
            return handOperation != null ? $"{imageOperation}(hand:{handOperation})" : $"{imageOperation}";
        }

        return "Not found";
    }
}
