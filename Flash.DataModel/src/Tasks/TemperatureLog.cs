/*
 * One immutable temperature reading paired with the time it was taken, as stored in the ramping
 * and soaking lists.
 */
using System;

namespace Flash.DataModel.Tasks
{
    public class TemperatureLog
    {
        public TemperatureLog(float temperature, DateTime timeStamp)
        {
            Temperature = temperature;
            Timestamp = timeStamp;
        }

        public DateTime Timestamp { get; }
        public float Temperature { get; }
    }
}
