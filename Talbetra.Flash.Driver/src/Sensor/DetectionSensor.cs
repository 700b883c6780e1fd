/*
 * Wraps a boolean sensor as a plate-presence detector. It reads the sensor on demand and tracks
 * the last known presence from both direct reads and the sensor's change events. Sensor read
 * failures become service response errors that are raised as an event and also thrown.
 */
using Flash.Common.ServiceResponse;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;

namespace Talbetra.Flash.Driver.Sensor
{
    public class DetectionSensor
    {
        protected readonly ICSWLogger _logger;
        private readonly string _logContext;

        public event EventHandler<bool>? ReadingChanged;
        public event EventHandler<ServiceResponseCode>? ErrorOccurred;

        /// <summary>
        /// Constructor needs an instance of an ISensorValueType
        /// </summary>
        /// <param name="sensor">Instance of the sensor to use</param>
        public DetectionSensor(
            ISensorValueType<bool> sensor,
            ICSWLogger logger
        )
        {
            BaseSensor = sensor;
            _logger = logger;
            // The subscription feeds BaseSensorReadingChanged, which keeps LatestPlatePresence
            // current between explicit IsDetected calls.
            BaseSensor.ReadingChanged += BaseSensorReadingChanged;
            // Computed once from the sensor's ToString at construction, so later name changes
            // never reach the log prefix.
            _logContext = $"[{BaseSensor}]";
        }

        /// <summary>
        /// False until the first successful read or change event.
        /// </summary>
        public bool LatestPlatePresence { get; private set; }
        public ISensorValueType<bool> BaseSensor { get; }

        /// <summary>
        /// Reads the sensor
        /// </summary>
        /// <returns>The value read from the sensor</returns>
        public double GetCurrentReadingValue()
        {
            // Passes through without updating LatestPlatePresence.
            return BaseSensor.GetCurrentReadingValue();
        }

        /// <summary>
        /// Returns general info about the sensor state
        /// </summary>
        public SensorDiagnosticInfo GetDiagnosticInfo()
        {
            return BaseSensor.GetDiagnosticInfo();
        }

        /// <summary>
        /// Returns true if plate detected
        /// </summary>
        /// <returns>whether there is plate or not</returns>
        public bool IsDetected()
        {
            // Only SensorException is caught; any other exception propagates unchanged and leaves
            // LatestPlatePresence as it was.
            try
            {
                bool readValue = BaseSensor.GetCurrentReading();
                _logger.LogDebug($"{_logContext}, IsDetected value={readValue}");

                LatestPlatePresence = readValue;
                return readValue;
            }
            catch (SensorException ex)
            {
                _logger.LogDebug($"{_logContext}, IsDetected value=ERR({ex.ErrorType})");

                // ReadOutValueError maps to PlateIsDetectedButReadValueIsUnknown, ReadError maps
                // to FailedToConnectWithDevice, and every other error type maps to
                // DeviceReportsError.
                var errorCode = ex.ErrorType switch
                {
                    SensorError.ReadOutValueError => ServiceResponseCode.PlateIsDetectedButReadValueIsUnknown,
                    SensorError.ReadError => ServiceResponseCode.FailedToConnectWithDevice,
                    _ => ServiceResponseCode.DeviceReportsError
                };

                // Listeners are told before the throw, so they learn of the error even if the
                // caller swallows the exception.
                ErrorOccurred?.Invoke(this, errorCode);
                throw new ServiceResponseException(
                    "Getting current sensor reading threw an error",
                                        errorCode,
                                        ex);
            }
        }

        private void BaseSensorReadingChanged(object? sender, bool e)
        {
            _logger.LogDebug($"{_logContext}, ReadingChanged EVT value={e}");

            LatestPlatePresence = e;
            ReadingChanged?.Invoke(this, e);
        }
    }
}
