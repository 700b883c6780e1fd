/*
 * Holds a device's identity and motor layout, and fetches its version, serial number and hardware
 * version on demand through getter delegates given at construction. Each property calls its getter
 * until it gets a usable value, caches that value in a backing field, and logs any exception the
 * getter throws instead of rethrowing it. Instances come either from Create, which passes the
 * caller's identifier, getters and logger to the private constructor, or from the parameterless
 * constructor. That constructor's getters return null or -1, so Version and SerialNumber read
 * "ERR" and HardwareVersion reads -1.
 */
using System;
using Talbetra.Flash.Common.Logger;

namespace Flash.DataModel
{
    /// <summary>
    /// Basic informations about the device.
    /// </summary>
    public sealed class DeviceBasicInfo
    {
        private readonly Func<int> _hardwareVersionGetter;
        private readonly Func<string> _serialNumberGetter;
        private readonly Func<Version> _versionGetter;
        private readonly ICSWLogger _logger;
        /// <summary>
        /// Stays null until the getter returns a non-null string; a null result is not cached, so
        /// the next read calls the getter again.
        /// </summary>
        private string _serialNumber;
        private Version _version;
        /// <summary>
        /// -1 marks "not fetched yet", so a getter that itself returns -1 is called again on every
        /// read.
        /// </summary>
        private int _hardwareVersion = -1;

        /// <summary>
        /// Basic information of a module given by its motors (no version getters).
        /// </summary>
        public DeviceBasicInfo() : this(null, () => null, () => null, () => -1, null)
        {
        }

        public int NumberOfMotors { get; set; }

        public Talbetra.Flash.Driver.DeviceType Type { get; set; }

        public System.Collections.Generic.List<string> MotorNameList { get; set; }

        /// <summary>
        /// Private, so instances with real getters come through Create; the parameterless
        /// constructor chains here with no identifier and no logger.
        /// </summary>
        private DeviceBasicInfo(string id, Func<Version> versionGetter, Func<string> serialNumberGetter,
            Func<int> hardwareVersionGetter, ICSWLogger logger)
        {
            Identifier = id;
            _versionGetter = versionGetter;
            _serialNumberGetter = serialNumberGetter;
            _hardwareVersionGetter = hardwareVersionGetter;
            _logger = logger;
        }

        /// <summary>
        /// Device identifier
        /// </summary>
        public string Identifier { get; }

        /// <summary>
        /// Device hardware version
        /// </summary>
        public int HardwareVersion
        {
            get
            {
                if (_hardwareVersion != -1)
                {
                    return _hardwareVersion;
                }

                try
                {
                    _hardwareVersion = _hardwareVersionGetter();
                }
                catch (Exception e)
                {
                    // After a failure the field keeps -1, so the next read retries the getter.
                    _logger.LogException(e.Message, e);
                }

                return _hardwareVersion;
            }
        }

        /// <summary>
        /// Device serial number.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                if (_serialNumber != null)
                {
                    return _serialNumber;
                }

                try
                {
                    _serialNumber = _serialNumberGetter();
                }
                catch (Exception e)
                {
                    _logger.LogException(e.Message, e);
                }

                // A null result or a caught exception shows as "ERR" but is not stored, so later
                // reads retry.
                return _serialNumber ?? "ERR";
            }
        }

        /// <summary>
        /// Device version
        /// </summary>
        public string Version
        {
            get
            {
                if (_version != null)
                {
                    return _version.ToString();
                }

                try
                {
                    _version = _versionGetter();
                }
                catch (Exception e)
                {
                    _logger.LogException(e.Message, e);
                }

                // For example, a getter returning new Version(1, 2) yields "1.2" and is cached;
                // null or a thrown exception yields "ERR".
                return _version?.ToString() ?? "ERR";
            }
        }

        /// <summary>
        /// Create instance of <see cref="DeviceBasicInfo"/>
        /// </summary>
        /// <param name="id">device identifier</param>
        /// <param name="versionGetter">device version getter</param>
        /// <param name="serialNumberGetter">device serial number getter</param>
        /// <param name="hardwareVersionGetter">hardware version getter</param>
        /// <param name="logger">Logger</param>
        public static DeviceBasicInfo Create(string id, Func<Version> versionGetter, Func<string> serialNumberGetter,
            Func<int> hardwareVersionGetter, ICSWLogger logger)
        {
            return new DeviceBasicInfo(id, versionGetter, serialNumberGetter, hardwareVersionGetter, logger);
        }
    }
}
