/*
 * Wraps one device reached through a shared InstrumentFunction object. Each request fills a data
 * struct, runs the call under a per-device lock, logs the request and the result, then turns bad
 * return values and result codes into exceptions. Before a command goes through
 * InstrumentFunctionCall, a process-wide init flag for the target device is checked, and
 * GetDeviceVersion is run when it is false; a successful GetDeviceVersion sets the flag. A
 * DeviceStarted event is acted on only by a primary instance with a matching ID while that flag is
 * true. Handling it clears the flag, records the hardware version and releases any thread blocked
 * in RestartDevice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Flash.Common.Configuration.Device;
using Flash.Driver.Motor.ErrorMessage;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flash.Driver
{
    public abstract class TeldedexDevice
    {
        /// <summary>
        /// Sentinel that GetHardwareVersion returns until this instance has handled a DeviceStarted
        /// event.
        /// </summary>
        private const int UNKNOWN_HW_VERSION = -1;

        private readonly ICSWLogger _logger;
        /// <summary>
        /// Starts signaled. RestartDevice resets it before sending the restart, the started-event
        /// handler sets it, and WaitRestartEvent blocks on it.
        /// </summary>
        private readonly ManualResetEvent _restartMre = new(true);

        /// <summary>
        /// While false (inside ResetDevice), a handled DeviceStarted event still releases the
        /// restart wait but skips OnDeviceStart.
        /// </summary>
        private bool _restartHandlerEnabled;
        private int _hardwareVersion = UNKNOWN_HW_VERSION;

        /// <summary>
        /// Static, so it is shared by every instance in the process and keyed by device ID. Every
        /// enum value starts false. GetDeviceVersion sets an entry true after a successful read,
        /// and a handled DeviceStarted event sets it back to false. The keys are fixed at creation,
        /// so only values change afterwards.
        /// </summary>
        private static readonly Lazy<IDictionary<InstrumentInterface.eDevice, bool>> deviceInitStates = new (() =>
        {
            Dictionary<InstrumentInterface.eDevice,bool> initStates = new Dictionary<InstrumentInterface.eDevice, bool>();

            var deviceIds = Enum.GetValues(typeof(InstrumentInterface.eDevice))
                .Cast<InstrumentInterface.eDevice>();

            foreach (var deviceId in deviceIds)
            {
                initStates[deviceId] = false;
            }

            return initStates;
        });

        /// <summary>
        /// One lock object per enum value, shared across all instances, so calls for the same
        /// device from different instances run one at a time. C# lock is reentrant, so the nested
        /// locking in InstrumentFunctionCall → GetDeviceVersion → SetDeviceInitState on the same
        /// thread does not deadlock.
        /// </summary>
        private static readonly Lazy<IDictionary<InstrumentInterface.eDevice, object>> deviceLocks = new (() =>
        {
            Dictionary<InstrumentInterface.eDevice,object> locks = new Dictionary<InstrumentInterface.eDevice, object>();

            var deviceIds = Enum.GetValues(typeof(InstrumentInterface.eDevice))
                .Cast<InstrumentInterface.eDevice>();

            foreach (var deviceId in deviceIds)
            {
                locks[deviceId] = new object();
            }

            return locks;
        });

        protected TeldedexDevice(InstrumentInterface.InstrumentFunction instrumentFunction,
            DeviceWithIDSettings setting, DeviceDiagnosticInfo diagnosticInfo, ICSWLogger logger,
            bool isPrimaryDevice = true)
        {
            IsPrimaryDevice = isPrimaryDevice;
            // Enum.Parse throws when setting.DeviceId is null or does not name an eDevice member.
            var devID = (InstrumentInterface.eDevice) Enum.Parse(typeof(InstrumentInterface.eDevice), setting.DeviceId);

            DeviceID = devID;
            Name = setting.Name;
            _restartHandlerEnabled = true;
            DiagnosticInfo = diagnosticInfo;
            _logger = logger;
            DiagnosticInfo.Identifier = DeviceID.ToString();
            InstrumentFunc = instrumentFunction;
            // These events come from the shared InstrumentFunction for every device, so each
            // handler filters on DeviceID itself.
            InstrumentFunc.OnDeviceStarted += OnInstrumentFunctionDeviceStarted;
            InstrumentFunc.OnDeviceGenericError += OnInstrumentFunctionDeviceError;
        }

        public bool IsPrimaryDevice { get; }

        public InstrumentInterface.eDevice DeviceID { get; }

        public InstrumentInterface.InstrumentFunction InstrumentFunc { get; }

        public string Name { get; }

        // ReSharper disable once MemberCanBePrivate.Global
        protected DeviceDiagnosticInfo DiagnosticInfo { get; }

        public override string ToString()
        {
            // Falls back to the type name when no Name was configured. The result is used as a
            // prefix in device error messages.
            return Name ?? base.ToString();
        }

        #region helper method

        /// <summary>
        /// Runs the request through InstrumentFunctionCall, so the device lock and lazy firmware
        /// init apply. The value is returned only when the device result is eResultOk; any other
        /// result throws from ThrowCommonDeviceError.
        /// </summary>
        protected float GetMeasurement(InstrumentInterface.MeasurementData.ERequestedValue requestedValue)
        {
            var measurementData = new InstrumentInterface.MeasurementData(DeviceID)
            {
                requestedValue = requestedValue
            };
            _logger.LogDebug($"TeldedexInstrument, GetMeasurement REQ dev={measurementData.deviceID}" );

            // The lambda captures the local variable itself, so the values the call writes back
            // through ref are visible on the following lines.
            InstrumentFunctionCall(() => InstrumentFunc.GetMeasurement(ref measurementData));

            _logger.LogDebug($"TeldedexInstrument, GetMeasurement RES dev={measurementData.deviceID} rtnCode={measurementData.result} unit={measurementData.requestedValue} value={measurementData.actualMeasurementValue}" );

            ThrowCommonDeviceError(measurementData.result, $"Unable to get measurement for [{requestedValue}]");
            return measurementData.actualMeasurementValue;
        }

        // ReSharper disable once MemberCanBeProtected.Global
        protected void InstrumentFunctionCall(Func<int> functionCall, [CallerMemberName] string caller = "")
        {
            // CallerMemberName supplies the calling method's name, which ends up in the error
            // text, for example "GetMeasurement returns error".
            InstrumentFunctionCall(functionCall, DeviceID, caller);
        }

        /// <summary>
        /// Hook for derived classes. It runs after a handled DeviceStarted event unless the device
        /// reports it needs new firmware or the restart came from ResetDevice.
        /// </summary>
        protected virtual void OnDeviceStart()
        {
        }

        protected void OnInstrumentFunctionDeviceStarted(InstrumentInterface.DeviceStartedData data)
        {
            _logger.LogDebug($"TeldedexInstrument, OnDeviceStarted EVT primaryDevice={IsPrimaryDevice}, incoming deviceID={data.deviceID}, expected deviceID={DeviceID} optionsBit={data.OptionsBit}");

            // Secondary instances share the device ID, so only the primary one records state and
            // releases the wait.
            if (!IsPrimaryDevice)
                return; // [Axis] device will always configured as a primary device instance [created each axis]

            if (data.deviceID != DeviceID)
                return;

            var options = new TeldedexDeviceStartedOptions(data.OptionsBit);

            // The flag is true only after GetDeviceVersion has succeeded since the last handled
            // start. Any call through InstrumentFunctionCall, including the one in RestartDevice,
            // ensures that first.
            lock (GetDeviceLock(data.deviceID))
            {
                var initState = GetDeviceInitState(data.deviceID);
                if (!initState)
                {
                    _logger.LogDebug(
                        $"TeldedexInstrument, OnDeviceStarted EVT IGNORED dev={data.deviceID} {options} bootLoader={data.BootloaderVersion}");
                    return; // Take into account only those events that we triggered them by ourselves
                }    
            }

            _logger.LogDebug($"TeldedexInstrument, OnDeviceStarted EVT dev={data.deviceID} {options} bootLoader={data.BootloaderVersion}");

            // Upper four bits of the options byte; for example, 0x35 gives hardware version 3.
            SetHardwareVersion(options.HwVersion);

            // Clearing the flag makes the next InstrumentFunctionCall run GetDeviceVersion again
            // before its command. It also makes further started events be ignored until then.
            SetDeviceInitState(DeviceID, false);

            _logger.LogInfo(options.NeedNewFirmware
                ? "DeviceStarted event received [NEED_NEW_FIRMWARE]"
                : "DeviceStarted event received");

            // OnDeviceStart is skipped when new firmware is needed or during ResetDevice.
            if (!options.NeedNewFirmware && _restartHandlerEnabled)
            {
                OnDeviceStart();
            }

            // Set even when new firmware is needed, so RestartDevice returns instead of timing
            // out.
            _restartMre.Set();
        }

        protected void ResetDevice()
        {
            // Suppresses OnDeviceStart only for the restart triggered here.
            _restartHandlerEnabled = false;
            RestartDevice();
            _restartHandlerEnabled = true;
        }

        protected void RestartDevice()
        {
            // Resetting before the request means the wait can only end on a started event that is
            // handled after this point. An earlier Set would otherwise let it return at once.
            _restartMre.Reset();

            var restartDeviceData = new InstrumentInterface.RestartDeviceData(DeviceID)
            {
                options = 0
            };
            
            _logger.LogDebug($"TeldedexInstrument, RestartDevice REQ dev={restartDeviceData.deviceID}" );
            InstrumentFunctionCall(() => InstrumentFunc.RestartDevice(ref restartDeviceData));
            _logger.LogDebug($"TeldedexInstrument, RestartDevice RES dev={restartDeviceData.deviceID} rtnCode={restartDeviceData.result}" );

            // A bad return value has already thrown inside InstrumentFunctionCall. A non-OK device
            // result throws here, and only eResultOk waits, up to 10 s, for the started event.
            if (restartDeviceData.result != InstrumentInterface.eResultCode.eResultOk)
            {
                ThrowCommonDeviceError(restartDeviceData.result, "Unable to restart device");
            }
            else
            {
                WaitRestartEvent();
            }
        }

        protected void SetDigitalPowerOutput(bool activate)
        {
            SetDigitalPowerOutput(DeviceID, activate);
        }

        /// <summary>
        /// Lock, lazy init and the return check use targetDevice. The thrown exception and the
        /// diagnostic record use this instance, and InitializeFw reads the version of this
        /// instance's device.
        /// </summary>
        protected void SetDigitalPowerOutput(
            InstrumentInterface.eDevice targetDevice,
            bool activate)
        {
            var digitalPowerOutputData = new InstrumentInterface.DigitalPowerOutputData(targetDevice)
            {
                digitalPowerOutputState = activate
                    ? InstrumentInterface.eDigitalPowerOutputStatus.eDigitalPowerOutputStatus_ON
                    : InstrumentInterface.eDigitalPowerOutputStatus.eDigitalPowerOutputStatus_Off
            };
            
            _logger.LogDebug($"TeldedexInstrument, SetDigitalPowerOutput REQ dev={digitalPowerOutputData.deviceID} state={digitalPowerOutputData.digitalPowerOutputState}" );

            InstrumentFunctionCall(() => InstrumentFunc.SetDigitalPowerOutput(ref digitalPowerOutputData), targetDevice);

            _logger.LogDebug($"TeldedexInstrument, SetDigitalPowerOutput RES dev={digitalPowerOutputData.deviceID} rtnCode={digitalPowerOutputData.ResultCode}" );

            // Only activation updates ExternalPowerInfo. It is written before the result check, so
            // a failed activation is recorded too.
            if (activate)
            {
                DiagnosticInfo.ExternalPowerInfo =
                    $"{digitalPowerOutputData.digitalPowerOutputState} ({digitalPowerOutputData.ResultCode})";
            }

            // Any result other than eSetDigitalPowerOutput_Ok throws a plain Exception built from
            // SetPowerOutputErrorMessage and prefixed with this instance's DeviceID.
            if(digitalPowerOutputData.ResultCode != InstrumentInterface.DigitalPowerOutputData.eSetDigitalPowerOutputResultCode.eSetDigitalPowerOutput_Ok)
            {
                throw new TeldedexExceptionHelper<InstrumentInterface.DigitalPowerOutputData.eSetDigitalPowerOutputResultCode>(this)
                    .CreateException(digitalPowerOutputData.ResultCode, new SetPowerOutputErrorMessage());
            }
        }

        /// <summary>
        /// Returns normally only for eResultOk. The four listed errors throw
        /// TeldedexDeviceException, and any other code throws ArgumentOutOfRangeException. Example:
        /// eResultInBusy with "Unable to restart device" gives "[Name, DevID:id] [eResultInBusy]
        /// Unable to restart device, the command was sent while the device is busy."
        /// </summary>
        protected void ThrowCommonDeviceError(InstrumentInterface.eResultCode resultCode, string baseMessage)
        {
            string messageIf = null;
            switch (resultCode)
            {
                case InstrumentInterface.eResultCode.eResultGenError:
                    messageIf = $"[{resultCode}] {baseMessage}, a generic error has occurred.";
                    break;
                case InstrumentInterface.eResultCode.eResultInParamNotSupported:
                    messageIf = $"[{resultCode}] {baseMessage}, the command was invalid for this device.";
                    break;
                case InstrumentInterface.eResultCode.eResultInInvalidState:
                    messageIf = $"[{resultCode}] {baseMessage}, the command was not allowed for the current device state.";
                    break;
                case InstrumentInterface.eResultCode.eResultInBusy:
                    messageIf = $"[{resultCode}] {baseMessage}, the command was sent while the device is busy.";
                    break;
                case InstrumentInterface.eResultCode.eResultOk:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(resultCode), resultCode, null);
            }

            if (messageIf is not null)
            {
                throw new TeldedexDeviceException(resultCode, $"[{ToString()}, DevID:{DeviceID}] {messageIf}");
            }
        }

        /// <summary>
        /// Codes not listed here, eOK included, return without throwing. eERR_SENDQUEUE_NOT_READY
        /// throws its own exception type, which callers can catch apart from the plain Exception
        /// used for the rest.
        /// </summary>
        protected void ThrowUnsuccessfulReturnValue(InstrumentInterface.eRETURN_VALUES returnValues, string baseMessage)
        {
            string messageIf = null;

            switch (returnValues)
            {
                case InstrumentInterface.eRETURN_VALUES.eERR_BUSY:
                    messageIf = $"[{returnValues}] {baseMessage}, the command was sent while the device is busy.";
                    break;
                case InstrumentInterface.eRETURN_VALUES.eERR_COM_NOT_RESPONDING:
                    messageIf = $"[{returnValues}] {baseMessage}, device did not respond within 1000 ms.";
                    break;
                case InstrumentInterface.eRETURN_VALUES.eERR_COM_ER:
                    messageIf = $"[{returnValues}] {baseMessage}, there was an error on communication hardware.";
                    break;
                case InstrumentInterface.eRETURN_VALUES.eERR_DATA:
                    messageIf = $"[{returnValues}] {baseMessage}, invalid data has been sent out.";
                    break;
                case InstrumentInterface.eRETURN_VALUES.eERR_INVALID_LIB_SETUP:
                    messageIf = $"[{returnValues}] {baseMessage}, instrument function has not been initialized.";
                    break;
                case InstrumentInterface.eRETURN_VALUES.eERR_SENDQUEUE_NOT_READY:
                    throw new TeldedexDeviceUnableToSendException($"[Dev:{DeviceID}] [{returnValues}] {baseMessage}, unable to send out data to CAN bus.");
            }

            if (messageIf is not null)
            {
                throw new Exception($"[Dev:{DeviceID}] {messageIf}");
            }
        }

        #endregion

        #region out function

        /// <summary>
        /// Calls GetVersion directly rather than through InstrumentFunctionCall, so it cannot
        /// recurse into InitializeFw. The init flag is set only after both checks pass; if either
        /// throws, the flag stays as it was and the next command retries. System.Version rejects
        /// negative components.
        /// </summary>
        public Version GetDeviceVersion()
        {
            var data = new InstrumentInterface.GetVersionData(DeviceID);
            bool initState;

            lock (GetDeviceLock(DeviceID))
            {
                _logger.LogDebug($"TeldedexInstrument, GetVersion REQ dev={data.deviceID}");

                // The raw return value is the library's eRETURN_VALUES as an int; the device's own
                // result is checked separately on the next step.
                var returnValue = InstrumentFunc.GetVersion(ref data);

                if (returnValue != (int) InstrumentInterface.eRETURN_VALUES.eOK)
                {
                    ThrowUnsuccessfulReturnValue((InstrumentInterface.eRETURN_VALUES) returnValue,
                        "GetVersion returns error");
                }

                _logger.LogDebug($"TeldedexInstrument, GetVersion RES dev={data.deviceID} rtnCode={data.result} maj={data.firmwareMajorVer} min={data.firmwareMinorVer} patch={data.firmwarePatchVer} impl={data.implProtocolVer}");

                ThrowCommonDeviceError(data.result, "Unable to get version");

                initState = GetDeviceInitState(DeviceID);
            }

            // Setting the flag here makes DeviceStarted events for this device count as
            // self-triggered from now on.
            if (!initState)
            {
                SetDeviceInitState(DeviceID, true);
            }

            var fwVersion = new Version(data.firmwareMajorVer, data.firmwareMinorVer, data.firmwarePatchVer, data.implProtocolVer);
            return fwVersion;
        }

        public float GetForceReading()
        {
            return GetMeasurement(InstrumentInterface.MeasurementData.ERequestedValue.eForce);
        }

        /// <summary>
        /// Stays at -1 until a DeviceStarted event is handled, and is never reset afterwards.
        /// </summary>
        public int GetHardwareVersion()
        {
            return _hardwareVersion;
        }

        public float GetReadingADC()
        {
            return GetMeasurement(InstrumentInterface.MeasurementData.ERequestedValue.eADC);
        }

        public string GetSerialNumber()
        {
            var serialNumberData = new InstrumentInterface.GetSerialNumberData(DeviceID);
            _logger.LogDebug($"TeldedexInstrument, GetSerialNumber REQ dev={serialNumberData.deviceID}" );
            InstrumentFunctionCall(() => InstrumentFunc.GetSerialNumber(ref serialNumberData));

            // A null serial array decodes to an empty string. Each sbyte is converted to a byte
            // before ASCII decoding.
            var serNum = Encoding.ASCII.GetString(Array.ConvertAll(serialNumberData.serialNumber ?? Array.Empty<sbyte>(), Convert.ToByte));
            _logger.LogDebug($"TeldedexInstrument, GetSerialNumber RES dev={serialNumberData.deviceID} rtnCode={serialNumberData.ResultCode} serNum={serNum}" );

            // eGetSerialNumber_NotFound is not an error here; any code other than it and
            // eGetSerialNumber_Ok throws.
            if (serialNumberData.ResultCode != InstrumentInterface.GetSerialNumberData.eGetSerialNumberResultCode.eGetSerialNumber_Ok
                && serialNumberData.ResultCode != InstrumentInterface.GetSerialNumberData.eGetSerialNumberResultCode.eGetSerialNumber_NotFound)
            {
                throw new TeldedexExceptionHelper<InstrumentInterface.GetSerialNumberData.eGetSerialNumberResultCode>(this)
                    .CreateException(serialNumberData.ResultCode, new GetSerialNumberErrorMessage());
            }

            // NotFound always yields an empty string, whatever bytes came back.
            return serialNumberData.ResultCode == InstrumentInterface.GetSerialNumberData.eGetSerialNumberResultCode.eGetSerialNumber_NotFound? string.Empty : serNum;
        }

        public float GetTemperatureReading()
        {
            return GetMeasurement(InstrumentInterface.MeasurementData.ERequestedValue.eTEMPERATURE);
        }

        public void SetSerialNumber(string serialNumber)
        {
            // Any char above 127 is rejected before encoding, so every encoded byte is in 0..127
            // and fits an sbyte. A null string throws from Any, and an empty string sends an empty
            // array.
            if (serialNumber.Any(letter => letter > 127))
            {
                throw new ArgumentException("the given string contains non-ASCII characters");
            }

            var serialNumberInByteArray = Array.ConvertAll(Encoding.ASCII.GetBytes(serialNumber), Convert.ToSByte);
            var serialNumberData = new InstrumentInterface.SetSerialNumberData(DeviceID)
            {
                serialNumber = serialNumberInByteArray
            };

            _logger.LogDebug($"TeldedexInstrument, SetSerialNumber REQ dev={serialNumberData.deviceID} serNum={serialNumberData.serialNumber}" );
            InstrumentFunctionCall(() => InstrumentFunc.SetSerialNumber(ref serialNumberData));
            _logger.LogDebug($"TeldedexInstrument, SetSerialNumber RES dev={serialNumberData.deviceID} rtnCode={serialNumberData.ResultCode}" );

            if (serialNumberData.ResultCode != InstrumentInterface.SetSerialNumberData.eSetSerialNumberResult.eSetSerialNumber_Ok)
            {
                // Any result other than eSetSerialNumber_Ok throws a plain Exception prefixed with
                // the device ID.
                throw new TeldedexExceptionHelper<InstrumentInterface.SetSerialNumberData.eSetSerialNumberResult>(this)
                    .CreateException(serialNumberData.ResultCode, new SetSerialNumberErrorMessage());
            }
        }

        #endregion

        #region private member

        private static bool GetDeviceInitState(InstrumentInterface.eDevice device)
        {
            return deviceInitStates.Value[device];
        }

        private static object GetDeviceLock(InstrumentInterface.eDevice device)
        {
            return deviceLocks.Value[device];
        }

        /// <summary>
        /// Reached only from InstrumentFunctionCall while the device lock is held. It reads this
        /// instance's device version, which sets its init flag on success.
        /// </summary>
        private void InitializeFw()
        {
            _logger.LogInfo("InitializeFw");
            GetDeviceVersion();
        }

        /// <summary>
        /// Holds the target's lock across the lazy init and the command, so no other call for that
        /// device interleaves. Example: the first GetForceReading on a fresh device locks, finds
        /// the flag false, runs GetVersion on the same thread, then sends the measurement.
        /// </summary>
        private void InstrumentFunctionCall(Func<int> functionCall,
            InstrumentInterface.eDevice targetDevice, [CallerMemberName] string caller = "")
        {
            lock (GetDeviceLock(targetDevice))
            {
                var initState = GetDeviceInitState(targetDevice);

                if (!initState)
                {
                    InitializeFw();
                }

                // Only the library return value is checked here; each caller checks the
                // device-level result code itself.
                var returnValue = functionCall();

                if (returnValue != (int) InstrumentInterface.eRETURN_VALUES.eOK)
                {
                    // A null caller becomes an empty prefix, giving " returns error".
                    ThrowUnsuccessfulReturnValue((InstrumentInterface.eRETURN_VALUES) returnValue,
                        (caller ?? "") + " returns error");
                }
            }
        }

        /// <summary>
        /// Generic device errors are only logged and never thrown, and events for other device IDs
        /// are ignored.
        /// </summary>
        private void OnInstrumentFunctionDeviceError(InstrumentInterface.GenericErrorData data)
        {
            if (data.deviceID != DeviceID)
            {
                return;
            }

            _logger.LogDebug($"TeldedexInstrument, OnDeviceGenericError EVT dev={data.deviceID}");
            _logger.LogInfo($"WARNING: Received DeviceErrorData ({data.ResultCode}), additional info: {data.additionalInformation1},{data.additionalInformation2}");
        }

        /// <summary>
        /// Takes the device lock even when the caller already holds it, which the reentrant lock
        /// allows.
        /// </summary>
        private static void SetDeviceInitState(InstrumentInterface.eDevice device, bool state)
        {
            lock (GetDeviceLock(device))
            {
                deviceInitStates.Value[device] = state;
            }
        }

        private void SetHardwareVersion(int version)
        {
            _hardwareVersion = version;
        }

        /// <summary>
        /// Waits at most 10 s for the started handler to set the event, otherwise throws
        /// TimeoutException. The device may still restart later.
        /// </summary>
        private void WaitRestartEvent()
        {
            var timeout = TimeSpan.FromSeconds(10);
            var flag = _restartMre.WaitOne(timeout);
            if (!flag)
            {
                throw new TimeoutException("timed-out while waiting for the device to restart");
            }
        }

        #endregion
    }

    /// <summary>
    /// Each constructor sets only one of the two code properties; the other keeps its enum default.
    /// </summary>
    public class TeldedexDeviceException : Exception
    {
        public TeldedexDeviceException(InstrumentInterface.eResultCode resultCode, string message)
            :base(message)
        {
            ResultCode = resultCode;
        }

        public TeldedexDeviceException(InstrumentInterface.LEDCurrentData.eLedCurrentResult ledCurrentResult,
            string message)
            : base(message)
        {
            LEDCurrentResult = ledCurrentResult;
        }

        public InstrumentInterface.LEDCurrentData.eLedCurrentResult LEDCurrentResult { get; }
        public InstrumentInterface.eResultCode ResultCode { get; }
    }

    public abstract class TeldedexDeviceSettings : DeviceSettings
    {
        /// <summary>
        /// Required.Always makes deserialization fail when DeviceId is absent. Enum values are read
        /// and written by name, and Order -97 places it after Type (-98).
        /// </summary>
        [JsonProperty(Order = -97, Required = Required.Always)]
        [JsonConverter(typeof(StringEnumConverter))]
        public InstrumentInterface.eDevice DeviceId { get; set; }
    }

    public abstract class TeldedexDeviceSetting<TDeviceType> : TeldedexDeviceSettings
    {
        #region properties

        [JsonProperty(Order = -98, Required = Required.Always)]
        [JsonConverter(typeof(StringEnumConverter))]
        public TDeviceType Type { get; set; }

        #endregion
    }

    /// <summary>
    /// Decodes the options byte of a DeviceStarted event. Example: 0x25 (0010 0101) sets bit 0
    /// (needs new firmware) and bit 2 (sent by bootloader), and its upper nibble gives HwVersion 2.
    /// Bit 3 is not read.
    /// </summary>
    public class TeldedexDeviceStartedOptions
    {
        private readonly byte _optionsBit;

        public TeldedexDeviceStartedOptions(byte optionsBit)
        {
            _optionsBit = optionsBit;

            NeedNewFirmware = IsBitSet(0);
            IncompatibleHwVersion = IsBitSet(1);
            SentByBootLoader = IsBitSet(2);
            // Always the inverse of SentByBootLoader, since both come from bit 2.
            SentByFirmware = !IsBitSet(2);

            // Bit 7,6,5,4 are used to identify hw_version. Shift right 4 automatically remove bit 3,2,1,0
            HwVersion = (byte) (optionsBit >> 4);
        }

        public bool IncompatibleHwVersion { get; }
        public bool NeedNewFirmware { get; }
        public bool SentByBootLoader { get; }
        public bool SentByFirmware { get; }
        public int HwVersion { get; }

        public override string ToString()
        {
            return
                $"optionsBit={_optionsBit} needNewFw={NeedNewFirmware} incompatibleHw={IncompatibleHwVersion} sender={(SentByBootLoader ? "bootloader" : "firmware")} hw_version={HwVersion}";
        }

        private bool IsBitSet(int pos)
        {
            return (_optionsBit & (1 << pos)) != 0;
        }
    }

    public class TeldedexDeviceUnableToSendException : Exception
    {
        public TeldedexDeviceUnableToSendException(string message) : base(message)
        {
        }
    }

    internal class TeldedexExceptionHelper<TError>
         where TError : struct, IConvertible
    {
        private readonly TeldedexDevice _device;

        internal TeldedexExceptionHelper(TeldedexDevice device)
        {
            _device = device;
        }

        /// <summary>
        /// Returns the exception rather than throwing it; callers throw it. The message is the
        /// provider's text for the code, prefixed with the device ID.
        /// </summary>
        public Exception CreateException(TError error, TeldedexErrorMessage<TError> errorMessageProvider)
        {
            var message = errorMessageProvider.GetErrorMessage(error);
            return new Exception($"{_device.DeviceID}: {message}");
        }
    }
}
