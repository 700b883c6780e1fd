using System;
using InstrumentInterface;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Illuminator;

namespace Flash.Driver.Illuminator;

/// <summary>
/// RGB status LED of a drawer slot on the Teldedex LED driver, addressed by the slot of its setting. The colour
/// is written scaled by the brightness (power percentage).
/// </summary>
public class TeldedexHmiLED : TeldedexDevice, IIlluminator
{
    private readonly HmiLEDSetting _setting;
    private readonly ICSWLogger _logger;
    private readonly object _lock = new();
    private LedColor _color;
    private double _powerPercentage = 100;

    public TeldedexHmiLED(InstrumentFunction instrumentFunction, HmiLEDSetting setting, ICSWLogger logger)
        : base(instrumentFunction, setting, new DeviceDiagnosticInfo(), logger, false)
    {
        _setting = setting;
        _logger = logger;
    }

    public LedColor Color
    {
        get
        {
            lock (_lock)
                return _color;
        }
        set
        {
            lock (_lock)
            {
                _color = value;
                Apply();
            }
        }
    }

    public override string ToString()
    {
        return _setting.Name ?? DeviceID.ToString();
    }

    public void Initialize()
    {
        _logger.LogInfo($"{this}, Initialize slot={_setting.Slot}");
        var data = new GetVisualStatusInformationData(DeviceID) { GroupID = (byte)_setting.Slot };
        InstrumentFunctionCall(() => InstrumentFunc.GetVisualStatusInformation(ref data));
        ThrowOnError(data.ResultCode, "Unable to read the status LED");

        lock (_lock)
            _color = LedColor.FromArgb(data.intensityValueRed, data.intensityValueGreen, data.intensityValueBlue);
    }

    public void Shutdown()
    {
        Color = LedColor.FromArgb(0, 0, 0);
    }

    public void ClearFaults()
    {
    }

    public void SelfTest()
    {
        Initialize();
    }

    public Talbetra.Flash.Driver.Diagnostics.DiagnosticInfo GetDiagnosticInfo() => DiagnosticInfo;

    public double GetPower() => GetPowerPercentage() / 100;

    public double GetPowerPercentage()
    {
        lock (_lock)
            return _powerPercentage;
    }

    public void SetPowerPercentage(double targetPower, bool ignoreMaxCurrentLimitation = false)
    {
        lock (_lock)
        {
            _powerPercentage = Math.Clamp(targetPower, 0, 100);
            Apply();
        }
    }

    private void Apply()
    {
        byte Scale(byte value) => (byte)Math.Round(value * _powerPercentage / 100);

        var data = new SetVisualStatusInformationData(DeviceID)
        {
            GroupID = (byte)_setting.Slot,
            intensityValueRed = Scale(_color.R),
            intensityValueGreen = Scale(_color.G),
            intensityValueBlue = Scale(_color.B)
        };
        _logger.LogDebug($"TeldedexInstrument, SetVisualStatusInformation REQ dev={data.deviceID} group={data.GroupID} rgb={data.intensityValueRed},{data.intensityValueGreen},{data.intensityValueBlue}");
        InstrumentFunctionCall(() => InstrumentFunc.SetVisualStatusInformation(ref data));
        ThrowOnError(data.ResultCode, "Unable to set the status LED");
    }

    private void ThrowOnError(GetVisualStatusInformationData.VisualStatusInformationResult result, string message)
    {
        if (result != GetVisualStatusInformationData.VisualStatusInformationResult.SUCCESS)
            throw new TeldedexDeviceException((eResultCode)(byte)result, $"[{this}, DevID:{DeviceID}] [{result}] {message}");
    }
}
