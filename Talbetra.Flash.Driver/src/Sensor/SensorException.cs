namespace Talbetra.Flash.Driver.Sensor
{
    public class SensorException : Exception
    {
        /// <summary>
        /// Constructor when no error type found in read value
        /// </summary>
        public SensorException(string sensorName)
        {
            SensorName = sensorName;
        }

        /// <summary>
        /// Constructor when received value on read has recognized error type
        /// </summary>
        public SensorException(
            string sensorName,
            SensorError errorType,
            string message
        ) : base(message)
        {
            SensorName = sensorName;
            ErrorType = errorType;
        }

        public SensorError ErrorType { get; }
        public string SensorName { get; }
    }
}
