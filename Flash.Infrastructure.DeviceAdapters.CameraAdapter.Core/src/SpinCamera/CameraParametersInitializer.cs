/*
 * Pushes camera parameters from the settings to the SpinCamera, then reads the numeric and boolean
 * ones back to confirm the device took them. InitParameters validates the configured list first.
 * If the list is missing or malformed, a fixed default list is applied instead and is not read
 * back. Each parameter becomes a deferred SpinCameraLib setter call, chosen by its interface name,
 * and the batch is handed to SpinCamera.InvokeInterop. Read-back calls SpinCameraLib directly
 * under a lock and compares numbers within 1% and booleans exactly. It throws
 * InvalidOperationException when a read fails or a value does not match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient.Dto;
using Talbetra.Flash.Common.Logger;
using Newtonsoft.Json;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Core.SpinCamera
{
    public class CameraParametersInitializer
    {
        private readonly ICSWLogger _logger;
        private readonly SpinCameraLib _cameraLib;
        private readonly SpinCamera _spinCamera;
        private readonly CameraSettings _camSettings;
        /// <summary>
        /// Reused by every SetParameters call and cleared first, so it holds only the latest batch.
        /// </summary>
        private readonly List<Func<int>> _spinCameraRequestsList = new();
        /// <summary>
        /// Serializes read-back within this instance; it is taken only in GetParameters and not
        /// around SetParameters.
        /// </summary>
        private readonly object _syncRoot = new();

        public CameraParametersInitializer(SpinCamera spinCamera, CameraSettings cameraSettings, SpinCameraLib spinCameraLib, ICSWLogger logger)
        {
            _spinCamera = spinCamera;
            _cameraLib = spinCameraLib;
            _logger = logger;
            _camSettings = cameraSettings;
        }

        public void InitParameters()
        {
            _logger.LogInfo("Initialize Camera Parameters.");

            // A validation failure is logged as a warning rather than thrown. The default path
            // neither verifies the values nor catches exceptions.
            if (!ValidateParameters(_camSettings.InitParameters))
            {
                _logger.LogWarn("Parameters for Camera Setting are incorrect using default parameters");
                SetDefaultParameters();
            }
            else
            {
                try
                {
                    // Set must come before Get, because read-back compares the device against the
                    // values just written.
                    SetParameters(_camSettings.InitParameters);
                    GetParameters(_camSettings.InitParameters);
                }
                catch (Exception ex)
                {
                    _logger.LogError("Could not initialize parameters:", ex);
                    // Rethrows after logging so the caller still sees the original exception.
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns false for a null or empty list, for any entry with an empty interface, name or
        /// value, and for an interface that does not parse to CameraInterfaceParam or is ICommand.
        /// Enumeration values may be any non-empty text. Every other value must parse as a double,
        /// a uint or a bool, whichever interface it declares.
        /// </summary>
        private bool ValidateParameters(List<CameraInitParameter> parameters)
        {
            if (parameters == null || !parameters.Any())
            {
                return false;
            }

            foreach (var parameter in parameters)
            {
                if (string.IsNullOrEmpty(parameter.Interface) || string.IsNullOrEmpty(parameter.Value) ||
                    string.IsNullOrEmpty(parameter.Name))
                {
                    return false;
                }

                if (!Enum.TryParse(parameter.Interface, out CameraInterfaceParam interfaceParam) ||
                    interfaceParam == CameraInterfaceParam.ICommand)
                {
                    return false;
                }

                if (interfaceParam != CameraInterfaceParam.IEnumeration)
                {
                    var valueIsNumeric = double.TryParse(parameter.Value, out _) ||
                                         uint.TryParse(parameter.Value, out _);
                    var isBoolean = bool.TryParse(parameter.Value, out _);
                    if (!valueIsNumeric && !isBoolean)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Turns one parameter into a single SpinCameraLib setter call and returns that call's int
        /// result; ICommand makes no call and returns 0. The value is parsed for its interface as a
        /// bool, double or uint. For an integer, "-1" therefore throws OverflowException and "1.5"
        /// throws FormatException, at the moment the request runs.
        /// </summary>
        private int BuildCameraRequest(string propertyInterface, string propertyName, string propertyValue)
        {
            var parse = Enum.TryParse<CameraInterfaceParam>(propertyInterface, out var enumInterface);
            if (!parse)
            {
                throw new InvalidOperationException("Unknown type of interface: " + propertyInterface);
            }

            switch (enumInterface)
            {
                case CameraInterfaceParam.IBoolean:
                    var boolValue = bool.Parse(propertyValue);
                    return _cameraLib.SetParamBoolean(propertyName, boolValue);
                case CameraInterfaceParam.IEnumeration:
                    return _cameraLib.SetParamEnumeration(propertyName, propertyValue);
                case CameraInterfaceParam.IFloat:
                    var doubleValue = double.Parse(propertyValue);
                    return _cameraLib.SetParamFloat64(propertyName, doubleValue);
                case CameraInterfaceParam.IInteger:
                    var intValue = uint.Parse(propertyValue);
                    return _cameraLib.SetParamInteger(propertyName, intValue);
                case CameraInterfaceParam.ICommand:
                    return 0;
                default:
                    throw new InvalidOperationException(
                        $"Unknown type of value for {enumInterface} in {propertyName}.");
            }
        }

        private void SetDefaultParameters()
        {
            // GetDefaultInitialParameters builds a new list on each call, so the logged JSON and
            // the applied list are separate but equal copies.
            var s = JsonConvert.SerializeObject(GetDefaultInitialParameters());
            _logger.LogInfo(s);
            SetParameters(GetDefaultInitialParameters());
        }

        private void SetParameters(IReadOnlyList<CameraInitParameter> parameters)
        {
            _spinCameraRequestsList.Clear();
            foreach (var param in parameters)
            {
                _logger.LogInfo("Parameter '" + param.Name + "' initialize: " + param.Value);
                // The lambda delays the setter call until InvokeInterop runs it. Each closure sees
                // its own param, because foreach declares a new variable on every iteration.
                _spinCameraRequestsList.Add(() =>
                    BuildCameraRequest(param.Interface, param.Name, param.Value));
            }

            _spinCamera.InvokeInterop(_spinCameraRequestsList);
        }

        private void GetParameters(IReadOnlyList<CameraInitParameter> parameters)
        {
            lock (_syncRoot)
            {
                foreach (var param in parameters)
                {
                    // Enumerations are skipped because nothing reads them back. Interfaces are
                    // matched by exact enum name, and a name that matches none of the checks, such
                    // as ICommand, is passed over.
                    if (param.Interface == CameraInterfaceParam.IEnumeration.ToString())
                        continue;
                    if (param.Interface == CameraInterfaceParam.IBoolean.ToString())
                        ReadBooleanParameter(param);
                    if (param.Interface == CameraInterfaceParam.IFloat.ToString())
                        ReadFloatParameter(param);
                    if (param.Interface == CameraInterfaceParam.IInteger.ToString())
                        ReadIntegerParameter(param);
                }
            }
        }

        private void ReadIntegerParameter(CameraInitParameter param)
        {
            _logger.LogInfo($"Reading integer parameter '{param.Name}' from camera");
            SpinCameraParamInteger value = default;
            var operationResult = _cameraLib.GetParamInteger(param.Name, ref value);
            if (operationResult != SpinCameraOperationResult.OperationSuccess)
            {
                var error = $"Cannot read integer parameter '{param.Name}', operation result: {operationResult}.";
                _logger.LogError(error);
                throw new InvalidOperationException(error);
            }

            // The expected value is parsed as a double even for integers, so the same 1% band
            // applies. An expected 1000 accepts 990 to 1010, and an expected 0 requires exactly 0.
            var expectedValue = double.Parse(param.Value);

            if (Math.Abs(value.Value - expectedValue) > Math.Abs(expectedValue * 0.01))
            {
                var error =
                    $"Parameter integer '{param.Name}' mismatch. Expected: {param.Value}, current value is: {value.Value}.";
                _logger.LogError(error);
                throw new InvalidOperationException(error);
            }

            _logger.LogInfo($"Parameter integer '{param.Name}' is: {value.Value}.");
        }

        private void ReadFloatParameter(CameraInitParameter param)
        {
            _logger.LogInfo($"Reading float parameter '{param.Name}' from camera");
            SpinCameraParamFloat64 value = default;
            var operationResult = _cameraLib.GetParamFloat64(param.Name, ref value);
            if (operationResult != SpinCameraOperationResult.OperationSuccess)
            {
                var error = $"Cannot read float param '{param.Name}', operation result: {operationResult}.";
                _logger.LogError(error);
                throw new InvalidOperationException(error);
            }

            var expectedValue = double.Parse(param.Value);

            // Uses the same 1% band as the integer check. Math.Abs keeps the band positive for
            // negative targets, so -50 accepts -50.5 to -49.5.
            if (Math.Abs(value.Value - expectedValue) > Math.Abs(0.01 * expectedValue))
            {
                var error =
                    $"Parameter float param '{param.Name}' mismatch. Expected: {param.Value}, current value is: {value.Value}.";
                _logger.LogError(error);
                throw new InvalidOperationException(error);
            }

            _logger.LogInfo($"Parameter float '{param.Name}' is {value.Value}.");
        }

        private void ReadBooleanParameter(CameraInitParameter param)
        {
            _logger.LogInfo($"Reading boolean parameter '{param.Name}' from camera");
            SpinCameraParamBoolean value = default;
            var operationResult = _cameraLib.GetParamBoolean(param.Name, ref value);
            if (operationResult != SpinCameraOperationResult.OperationSuccess)
            {
                var error = $"Cannot read boolean parameter '{param.Name}', operation result: {operationResult}.";
                // A failed boolean read is logged as a warning, unlike the integer and float
                // reads, but it still throws.
                _logger.LogWarn(error);
                throw new InvalidOperationException(error);
            }

            // Booleans have no tolerance; the device value must equal the parsed setting.
            if (value.Value != bool.Parse(param.Value))
            {
                var error =
                    $"Parameter boolean '{param.Name}' mismatch. Expected: {param.Value}, current value is: {value.Value}.";
                _logger.LogError(error);
                throw new InvalidOperationException(error);
            }

            _logger.LogInfo($"Parameter boolean '{param.Name}' is: {value.Value}.");
        }

        /// <summary>
        /// The defaults choose continuous Mono8 acquisition with ExposureAuto and GainAuto Off and
        /// a software trigger source. TriggerMode appears twice, first Off and later On. When the
        /// batch runs in list order, the trigger therefore ends On, and reordering these entries
        /// would change that result.
        /// </summary>
        private static IReadOnlyList<CameraInitParameter> GetDefaultInitialParameters()
        {
            var parameters = new List<CameraInitParameter>
            {
                new()
                {
                    Interface = nameof(CameraInterfaceParam.IEnumeration), Name = "AcquisitionMode", Value = "Continuous"
                },
                new() { Interface = nameof(CameraInterfaceParam.IEnumeration), Name = "PixelFormat", Value = "Mono8" },
                new()
                {
                    Interface = nameof(CameraInterfaceParam.IEnumeration), Name = "ExposureAuto", Value = "Off"
                },
                new()
                {
                    Interface = nameof(CameraInterfaceParam.IEnumeration), Name = "ExposureMode", Value = "Timed"
                },
                new() { Interface = nameof(CameraInterfaceParam.IEnumeration), Name = "GainAuto", Value = "Off" },
                new() { Interface = nameof(CameraInterfaceParam.IEnumeration), Name = "TriggerMode", Value = "Off" },
                new()
                {
                    Interface = nameof(CameraInterfaceParam.IEnumeration), Name = "TriggerSource", Value = "Software"
                },
                new()
                {
                    Interface = nameof(CameraInterfaceParam.IEnumeration), Name = "TriggerOverlap", Value = "Off"
                },
                new() { Interface = nameof(CameraInterfaceParam.IFloat), Name = "TriggerDelay", Value = "0" },
                new()
                {
                    Interface = nameof(CameraInterfaceParam.IEnumeration), Name = "TriggerMode", Value = "On"
                },
                new()
                {
                    Interface = nameof(CameraInterfaceParam.IEnumeration), Name = "BinningSelector", Value = "All"
                }
            };

            return parameters;
        }
    }
}
