/*
 * Adds sequence execution to ModuleBase for modules whose sequences are named by the enum
 * TSequenceType. A sequence value is mapped to a SequenceCacheKey name, loaded as a ModuleSequence
 * from the cache service, and handed to the subclass's RunSequence with a token that
 * CancelSequence can trigger. A manual-reset event is cleared while a sequence runs and set when
 * it ends, normally or by exception, so WaitSequence blocks until then. Each run and cancellation
 * is also recorded in a bounded in-memory log shown by GetDebugInfos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.Configuration.Sequence;
using Flash.DataModel.Microplate;
using Flash.DataModel.Modules;
using Flash.Module.Common.Debugging;
using Flash.Storages.Cache.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Module.Common
{
    public abstract class ModuleWithSequence<TSequenceType, TStateType> : ModuleBase<TStateType>, IModuleWithSequence
        where TSequenceType : struct
    {
        /// <summary>
        /// Holds at most 300 timestamped entries; the oldest are dropped as new ones arrive.
        /// </summary>
        private readonly LimitedSizeContainer<(DateTime dt, string message)> _innerLogs;
        private readonly ICacheService _cacheService;
        /// <summary>
        /// Starts signalled so WaitSequence returns at once before any sequence has run.
        /// </summary>
        private readonly ManualResetEvent _sequenceMre = new ManualResetEvent(initialState: true);
        private CancellationTokenSource _sequenceCts;

        protected ModuleWithSequence(ModuleType moduleType, int id, ICSWLogger logger, ICacheService cacheService)
            : base(moduleType, id, logger)
        {
            _cacheService = cacheService;
            _innerLogs = new LimitedSizeContainer<(DateTime, string)>(maxSize: 300);
        }

        public override IReadOnlyList<ModuleDebugInfo> GetDebugInfos()
        {
            // Entries are listed oldest first, one per line, under a single Operations entry
            // appended after the base entries.
            var lstLogsString = _innerLogs.GetAllItems().Select(x => x.dt.ToLongTimeString() + " -- " + x.message);
            var strLogs = string.Join(Environment.NewLine, lstLogsString);
            var moduleDebugInfo = new[] { new ModuleDebugInfo("Operations", Environment.NewLine + strLogs) };
            var baseDebugInfos = base.GetDebugInfos();
            return baseDebugInfos.Concat(moduleDebugInfo).ToList();
        }

        protected void AddInnerLog(string message)
        {
            _innerLogs.Add((DateTime.Now, message));
            Console.WriteLine("SEQ: " + GetType().Name + " ::: " + message);
        }

        /// <summary>
        /// Cancel the running sequence.
        /// This method will enforce the token passed to every active sub sequence
        /// to be canceled. However, to achieve this, we must explicitly pass along the token.
        /// This is cumbersome, because user can forget to pass this along (methods signatures),
        /// or worse, pass the wrong token instance.
        /// </summary>
        protected void CancelSequence()
        {
            AddInnerLog("Cancel sequence");
            // Only the token of the most recent run is cancelled, and it takes effect only where
            // the subclass checks that token or passes it on.
            _sequenceCts?.Cancel();
        }

        protected void HandleWaitSequence(SequenceWait sequenceWait, CancellationToken cancellationToken)
        {
            try
            {
                var period = sequenceWait.Period;
                // Blocks for Period milliseconds; a cancelled token ends the wait early, and the
                // resulting OperationCanceledException is swallowed so the caller simply
                // continues.
                Task.Delay(TimeSpan.FromMilliseconds(period)).Wait(cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        protected void LogSequence(Sequence sequence)
        {
            _logger.LogInfo($"Module, {Name}, SequenceRun : {sequence}");
        }

        /// <summary>
        /// Waits indefinitely until a sequence has finished executing.
        /// </summary>
        /// <param name="sequence">Non-preemptive sequence param.</param>
        protected void RunSequence(TSequenceType sequence, Roller roller = null)
        {
            var moduleSequence = GetSequence(sequence);
            var sequenceName = moduleSequence.SequenceFileName;

            // Cancels any earlier run's token before replacing it, then clears the event so
            // WaitSequence blocks until this run ends.
            _sequenceCts?.Cancel();
            _sequenceCts = new CancellationTokenSource();
            _sequenceMre.Reset();

            try
            {
                _logger.LogInfo("Module, " + Name + ", SequenceRun : BEGIN " + sequenceName);
                AddInnerLog($"Seq. start: {sequenceName} :: sub. seq. count={moduleSequence.Sequences?.Length ?? 0}");
                StartDutyTimer();
                RunSequence(moduleSequence, _sequenceCts.Token, roller);
                AddInnerLog($"Seq. end: {sequenceName}");
                _logger.LogInfo("Module, " + Name + ", SequenceRun : END " + sequenceName);
                _sequenceMre.Set();
            }
            catch (Exception ex)
            {
                AddInnerLog($"Seq. exception: {sequenceName} -- Ex. Message: {ex.Message}");
                _logger.LogException("SequenceRun : ERROR, exception caught while executing sequence " + sequenceName, ex);
                // The event is set on failure too, so waiters are not left blocked by a sequence
                // that threw.
                _sequenceMre.Set();
                throw;
            }
            finally
            {
                // StopDutyTimer runs even when the sequence throws, pairing with StartDutyTimer.
                StopDutyTimer();
            }
        }

        public void RunSequence(string sequenceName)
        {
            // Enum.TryParse here is case-sensitive and also accepts numeric strings; an
            // unrecognised name throws NotSupportedException without faulting the module.
            var isSequenceNameValid = Enum.TryParse(sequenceName, out TSequenceType sequence);
            if (!isSequenceNameValid)
            {
                throw new NotSupportedException($"{sequenceName} is not a known/supported sequence for this module ({Name})");
            }

            try
            {
                RunSequence(sequence);
            }
            catch
            {
                // Any failure while running, including an unmappable cache key, faults the module
                // with SequenceError before rethrowing.
                SetFault(ServiceResponseCode.SequenceError);
                throw;
            }
        }

        protected virtual void StartDutyTimer() { }
        protected virtual void StopDutyTimer() { }

        protected abstract void RunSequence(ModuleSequence moduleSequence, CancellationToken cancellationToken, Roller roller = null);

        /// <summary>
        /// This method will not return until module sequence complete execution.
        /// </summary>
        protected void WaitSequence()
        {
            AddInnerLog("Wait sequence");
            // Blocks without a timeout until the current run sets the event.
            _sequenceMre.WaitOne();
        }

        protected ModuleSequence GetSequence(TSequenceType key)
        {
            var sequencesCacheKey = MapToSequenceCacheKey(key);
            return _cacheService.GetSequenceCacheItem<ModuleSequence>(sequencesCacheKey);
        }

        private SequenceCacheKey MapToSequenceCacheKey(TSequenceType sequence)
        {
            // Columns include their ID: a Column with ID 1 and sequence value S gives
            // ColumnSequences1S, while a Gripper gives GripperSequencesS. The result must match a
            // SequenceCacheKey member, or an ArgumentException is thrown.
            var strToParse = ModuleType == ModuleType.Column
                ? $"{ModuleType}Sequences{ID}{sequence}"
                : $"{ModuleType}Sequences{sequence}";

            if (Enum.TryParse(strToParse, out SequenceCacheKey sequencesCacheKey))
            {
                return sequencesCacheKey;
            }
            else
            {
                throw new ArgumentException($"Fail to parse {strToParse} to {typeof(SequenceCacheKey)}");
            }
        }
    }
}
