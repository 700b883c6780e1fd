/*
 * Holds cleanup scheduling values, retention periods and log file locations, and UpdateSchedule
 * moves the next run time forward from the system clock.
 */
using System;
using System.ComponentModel;
using Flash.Common.Configuration;
using Flash.Utils.Time;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class TemporaryDataCleanerConfigJson : ConfigJson<TemporaryDataCleanerConfigJson>
    {
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int OldDatabaseEntriesRemovedAfterInDays { get; set; }

        /// <summary>
        /// Has no JSON attributes; a missing key leaves DateTime.MinValue, the same value
        /// UpdateSchedule stores for a non-positive period.
        /// </summary>
        public DateTime NextActionDate { get; set; }

        [DefaultValue(3)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int CleanPeriod { get; set; }

        [DefaultValue(5000)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int ScheduleCheckSleepPeriod { get; set; }

        [DefaultValue(28)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int StandardLogRetentionPeriod { get; set; }

        public string ControlSoftwareLogFilePattern { get; set; }
        public string ControlSoftwareLogLocation { get; set; }

        public string HardwareDiagnosticLogFilePattern { get; set; }
        public string HardwareDiagnosticLogLocation { get; set; }

        public string InstrumentFunctionLogFilePattern { get; set; }
        public string InstrumentFunctionLogLocation { get; set; }

        /// <summary>
        /// CleanPeriod takes the given hours even when they are zero or negative.
        /// </summary>
        public void UpdateSchedule(int nextScheduleInHours, ISystemClock systemClock)
        {
            CleanPeriod = nextScheduleInHours;

            // A positive period sets the next run to now plus that many hours, so 3 at 10:00 UTC
            // gives 13:00 UTC; zero or less gives DateTime.MinValue.
            NextActionDate = nextScheduleInHours > 0
                ? systemClock.UtcNow.AddHours(nextScheduleInHours)
                : DateTime.MinValue;
        }
    }
}
