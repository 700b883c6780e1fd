/*
 * Groups the temperature readings of one iteration of one cycle step, identified by cycle index,
 * step index and iteration number. The readings are split into ramping and soaking lists.
 */
using System.Collections.Generic;
using Flash.DataModel.Database;

namespace Flash.DataModel.Tasks
{
    public class CyclingConsolidatedLogs
    {
        public CyclingConsolidatedLogs(int cycleIndex, int stepIndex, int iteration)
        {
            CycleIndex = cycleIndex;
            CycleStepIndex = stepIndex;
            Iteration = iteration;
            // Both lists start empty, so readings can be appended without null checks.
            Measurement = new TemperatureLogs();
        }

        public int CycleIndex { get; set; }

        public int CycleStepIndex { get; set; }

        public int Iteration { get; set; }

        public TemperatureLogs Measurement { get; set; }

        public class TemperatureLogs
        {
            public TemperatureLogs()
            {
                Ramping = new List<TemperatureLog>();
                Soaking = new List<TemperatureLog>();
            }

            public List<TemperatureLog> Ramping { get; set; }
            public List<TemperatureLog> Soaking { get; set; }
        }
    }
}
