/*
 * Drives a firmware flash of one instrument device through the SDK's asynchronous events. Flash
 * subscribes to the device-started and firmware-updated events and asks the device to restart for
 * an update. TryToFlashFirmware then starts the download and waits on the signals the handlers
 * raise. Three ManualResetEvents and _firmwareUpdateSucceeded are the state shared between the
 * calling thread and the handlers, and each signal is reset just before the request that should
 * set it. Flash sets _deviceType first, and both handlers use it to ignore other devices. The
 * handlers are detached at the end of Flash.
 */
using System.Threading;
using Flash.Common;
using Flash.Common.ServiceResponse;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Interfaces;
using Talbetra.Flash.Common.Logger;
using InstrumentFunction = InstrumentInterface.InstrumentFunction;
using IInstrumentFunction = InstrumentInterface.IFunction;
using eResultCode = InstrumentInterface.eResultCode;

namespace Flash.Driver;

/// <summary>
/// All public methods should not be used if TeldedexFirmwareUpdater is added to deviceServices.
/// </summary>
internal class TeldedexFirmwareUpdater : ITeldedexFirmwareUpdater
{
    private const int FirmwareUpdateOnRestartOption = 1;
    private readonly ICSWLogger _logger;
    private readonly InstrumentFunction _instrumentFunction;

    // Setup in Flash
    private DeviceType _deviceType;

    /// <summary>
    /// OnDeviceStarted sets this when the start options report NeedNewFirmware, and RestartDevice
    /// resets it.
    /// </summary>
    private readonly ManualResetEvent _waitDeviceRestart = new ManualResetEvent(false);
    private readonly ManualResetEvent _waitFirmwareUpdated = new ManualResetEvent(false);
    /// <summary>
    /// OnFirmwareUpdated writes this before it sets _waitFirmwareUpdated, so the value only means
    /// something after that wait has succeeded.
    /// </summary>
    private bool _firmwareUpdateSucceeded;
    /// <summary>
    /// OnDeviceStarted sets this when the device starts without NeedNewFirmware, and
    /// TryToFlashFirmware reads that as the device being up after the update.
    /// </summary>
    private readonly ManualResetEvent _waitForDeviceReadyAfterUpdated = new ManualResetEvent(false);
    
    public TeldedexFirmwareUpdater(InstrumentFunction instrumentFunction, ICSWLogger logger)
    {
        _instrumentFunction = instrumentFunction;
        _logger = logger;
    }

    public override string ToString()
    {
        return "Teldedex FW Updater";
    }
    
    public ServiceResponseCode Flash(string firmwareFile, DeviceType targetDeviceType)
    {
        _logger.LogInfo($"Flashing expected firmware version : {firmwareFile} for device: {targetDeviceType}.");
        
        var result = ServiceResponseCode.Success;
        _deviceType = targetDeviceType;
        
        var timeoutDownload = TimeSpan.FromMinutes(10);
        var timeoutRestart = TimeSpan.FromMinutes(1);

        _logger.LogInfo($"Flash fw_file={firmwareFile} target={_deviceType} timeout_download={timeoutDownload.TotalSeconds}s timeout_restart={timeoutRestart.TotalSeconds}s");
        // Subscribing before the restart request means the start event cannot fire while no
        // handler is attached.
        SubscribeDeviceEvent();
        
        // A failed restart request is only logged, and the flash attempt still goes ahead.
        var returnCode = RestartDevice();
        if (returnCode != eResultCode.No_Error) {
            _logger.LogError($"Unable to restart device to execute firmware update: {returnCode}");
        }

        if (!_waitDeviceRestart.WaitOne(timeoutRestart))
        {
            //Do not log as stack-trace. This may be a false positive & expected error.
            //We have 2 retries in the next step.
            _logger.LogError($"Timed out after {timeoutRestart} ms while waiting for the device ({_deviceType}) to restart");
        }
        
        result = TryToFlashFirmware(firmwareFile, timeoutDownload, timeoutRestart, targetDeviceType);
        
        UnSubscribeDeviceEvent();
        return result;
    }

    private void DownloadFirmware(string firmwareFile)
    {
        var data = new InstrumentInterface.DownloadFirmwareData(_deviceType.ToDeviceType())
        {
            pathToFile = firmwareFile
        };
        // Both signals are cleared here so that a start or update event from the earlier restart
        // or a previous attempt cannot satisfy this attempt's waits.
        _waitForDeviceReadyAfterUpdated.Reset();
        _waitFirmwareUpdated.Reset();
        _logger.LogDebug($"DownloadFirmware fw_file={data.pathToFile} devID={data.deviceID}");
        _instrumentFunction.DownloadFirmware(ref data);
    }

    private void OnInstrumentFunction_OnDeviceStarted(InstrumentInterface.DeviceStartedData data)
    {
        if (data.deviceID != _deviceType.ToDeviceType())
        {
            return;
        }

        var options = new TeldedexDeviceStartedOptions(data.OptionsBit);
        _logger.LogDebug($"OnDeviceStarted EVT dev={data.deviceID} options={options} bootLoader={data.BootloaderVersion}");
        if (options.NeedNewFirmware)
        {
            _waitDeviceRestart.Set();
        }
        else
        {
            _waitForDeviceReadyAfterUpdated.Set();
        }
    }

    private void OnInstrumentFunction_OnFirmwareUpdated(InstrumentInterface.FirmwareUpdatedData data)
    {
        if (data.deviceID != _deviceType.ToDeviceType())
        {
            return;
        }
        _logger.LogInfo($"OnFirmwareUpdated EVT dev={data.deviceID} result={data.ResultCode}");
        // Any result other than SUCCESS marks the attempt as failed, which makes
        // TryToFlashFirmware download again.
        _firmwareUpdateSucceeded = data.ResultCode == InstrumentInterface.FirmwareUpdatedData.eFirmwareUpdateResult.SUCCESS;
        _waitFirmwareUpdated.Set();
    }

    /// <summary>
    /// Passes FirmwareUpdateOnRestartOption as the restart options and returns the SDK result code,
    /// which the call writes back into the struct passed by ref.
    /// </summary>
    private eResultCode RestartDevice()
    {
        var data = new InstrumentInterface.RestartDeviceData(_deviceType.ToDeviceType())
        {
            options = FirmwareUpdateOnRestartOption
        };

        _logger.LogInfo($"RestartDevice with intent to execute firmware update, args: options=0x{data.options:X2}, devID={data.deviceID}");
        _waitDeviceRestart.Reset();
        _logger.LogDebug($"RestartDevice REQ dev={data.deviceID} options={data.options}");
        _instrumentFunction.RestartDevice(ref data);
        _logger.LogDebug($"RestartDevice RES dev={data.deviceID} rtnCode={data.result} options={data.options}");
        return data.result;
    }

    private void SubscribeDeviceEvent()
    {
        _instrumentFunction.OnDeviceStarted += OnInstrumentFunction_OnDeviceStarted;
        _instrumentFunction.OnFirmwareUpdated += OnInstrumentFunction_OnFirmwareUpdated;
    }

    private ServiceResponseCode TryToFlashFirmware(string firmwareFile, TimeSpan downloadTimeout, TimeSpan restartTimeout, DeviceType targetDeviceType)
    {
        // The test numberOfTries-- > 0 runs the body three times, seeing 3, 2 and 1, and stops
        // when it reaches 0.
        var numberOfTries = 3;
        
        while (numberOfTries-- > 0)
        {
            DownloadFirmware(firmwareFile);

            // Do not check all the device restart attempts _waitDeviceRestart.
            // Experienced cases in which Download Firmware was successful, 
            // but SDK did not report the restart (but its still managed in clean-up)

            if (_waitFirmwareUpdated.WaitOne(downloadTimeout) && _firmwareUpdateSucceeded)
            {
                // Once the update has succeeded, if no ready start arrives within restartTimeout
                // the method ends with a timeout code and does not download again.
                if (_waitForDeviceReadyAfterUpdated.WaitOne(restartTimeout))
                {
                    _logger.LogInfo($"Flashing expected firmware version : {firmwareFile} for device: {targetDeviceType} - SUCCESS.");
                    return ServiceResponseCode.Success;
                }
                
                _logger.LogError("Timed out while waiting for device Firmware to be updated");
                return ServiceResponseCode.FirmwareTimeoutOnSDKCallback;
            }
            
        } 
        
        // Reached after three attempts that each timed out or reported failure; both cases return
        // the same timeout code.
        _logger.LogError("Timed out while waiting for device Firmware to be updated");
        return ServiceResponseCode.FirmwareTimeoutOnSDKCallback;
    }

    private void UnSubscribeDeviceEvent()
    {
        _instrumentFunction.OnDeviceStarted -= OnInstrumentFunction_OnDeviceStarted;
        _instrumentFunction.OnFirmwareUpdated -= OnInstrumentFunction_OnFirmwareUpdated;
    }
}
