/*
 * Deletes old log files using the injected config whose LogCleanerType equals
 * InstrumentLogCleanerConfig; with no match, the base constructor receives null and throws when
 * reading it.
 */
using System.Collections.Generic;
using System.Linq;
using Flash.Features.Business.TemporaryDataCleaners.Core.Worker.CleanJobs.LogCleaners.Configs;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.TemporaryDataCleaners.Core.Worker.CleanJobs.LogCleaners;

internal sealed class InstrumentLogCleaner : LogCleaner
{
    public InstrumentLogCleaner(
        ISystemClock dateTime,
        IEnumerable<ILogCleanerConfig> configs,
        ICSWLogger logger) : base(dateTime, configs.FirstOrDefault(x => x.LogCleanerType == nameof(InstrumentLogCleaner) + "Config"),logger)
    {
    }
}
