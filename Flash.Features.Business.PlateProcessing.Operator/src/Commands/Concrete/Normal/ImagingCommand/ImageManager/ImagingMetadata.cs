/*
 * Collects the acquisition details of one image and flattens them into string key/value pairs for
 * embedding in the PNG. Separate setters fill it from the gripper position, the plate location,
 * the chosen channel, the imager module, the captured frame and the camera info.
 * ToReadOnlyDictionary then formats the result. BlackLevels and Sharpening are set by both
 * SetValuesFromCapturedImage and ReadValuesFromCameraInfo, so whichever runs last supplies them.
 * Any setter left uncalled leaves its properties at default values, and those defaults are still
 * written.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.DataModel.Microplate;
using Flash.DataModel.Profile;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Module.Imager;
using Flash.Utils.Application;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;

public class ImagingMetadata
{
    /// <summary>
    /// Prefixed to every instrument-specific key. The Title, Software and Source keys are written
    /// without it.
    /// </summary>
    private const string PREFIX = "com.ralsatra.fentenex.";
    /// <summary>
    /// T and Z are copied as literal characters and no time zone conversion happens, so the stored
    /// DateTime values must already be UTC for the trailing Z to hold.
    /// </summary>
    private const string DATE_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffZ";
    
    public double GripperPositionZAxis { get; private set; }    
    public double GripperPositionXAxis { get; private set; }
    public double GripperPositionYAxis { get; private set; }
    /// <summary>
    /// Used only to leave the filter names out of the output for reference channels.
    /// </summary>
    private bool IsReferenceChannel { get; set; }
    public string FilterName { get; private set; }
    public string EmissionFilter { get; private set; }
    public DateTime EmissionFilterSetTimeUtc { get; private set; }
    public string ExcitationFilter { get; private set; }
    public DateTime ExcitationFilterSetTimeUtc { get; private set; }
    public DateTime ImageCapturingStartTimeUtc { get; private set; }
    public DateTime ImageCapturingEndTimeUtc { get; private set; }
    public int ImagingSectorRow { get; private set; }
    public int ImagingSectorColumn { get; private set; }
    public int ImagingWellRow { get; private set; }
    public int ImagingWellColumn { get; private set; }
    public string ImagingSubwell { get; private set; }
    public double Gain { get; private set; }
    public double Gamma { get; private set; }
    public double IlluminationPower { get; private set; }
    public double ExposureTime { get; private set; }
    public ImageBinning Binning { get; private set; }
    public BlackLevels BlackLevels { get; private set; }
    public Sharpening Sharpening { get; private set; }
    public string DeviceSerialNumber { get; private set; }
    public string DeviceVendorName { get; private set; }
    public string DeviceFirmwareVersion { get; private set; }
    public string SensorDescription { get; private set; }
    public string DeviceModelName { get; private set; }
    public double DeviceTemperature { get; private set; }
    public uint DeviceUptime { get; private set; }
    public double PowerSupplyVoltage { get; private set; }
    
    public void SetValuesFromImagerModule(IImagerModule imagerModule)
    {
        // Stored in amperes and written under the LedPower key.
        IlluminationPower = imagerModule.GetLightSourcePowerInAmperes();
    }

    public void SetGripperPosition(double x, double y, double z)
    {
        GripperPositionXAxis = x;
        GripperPositionYAxis = y;
        GripperPositionZAxis = z;
    }

    public void SetImagingSector(Point imagingSector, MicroplatePos platePosition, string imagingSubwellSymbol)
    {
        // Converts zero-based indices to one-based, with X feeding the sector row and Y the sector
        // column. Example: Point(0, 2) with well row 1 and column 4 gives sector 1,3, well row 2
        // and well column 5.
        ImagingSectorRow = imagingSector.X + 1;
        ImagingSectorColumn = imagingSector.Y + 1;
        ImagingWellColumn = platePosition.WellCol + 1;
        ImagingWellRow = platePosition.WellRow + 1;
        ImagingSubwell = imagingSubwellSymbol;
    }
    
    public void SetFiltersData(ImagingChannel imagingChannel, DateTime excitationFilterSetTime, DateTime emissionFilterSetTime)
    {
        IsReferenceChannel = imagingChannel.IsReferenceChannel;
        // Filter enum values are stored as upper-case names.
        ExcitationFilter = imagingChannel.LedFilter.ToString().ToUpper();
        ExcitationFilterSetTimeUtc = excitationFilterSetTime;
        EmissionFilter = imagingChannel.CameraFilter.ToString().ToUpper();
        EmissionFilterSetTimeUtc = emissionFilterSetTime;
        FilterName = imagingChannel.Name;
    }

    public void SetValuesFromCapturedImage(IFrame capturedImage)
    {
        Gain = capturedImage.Gain;
        // ExposureTime keeps the frame's shutter value in microseconds.
        ExposureTime = capturedImage.ShutterInMicroseconds;
        BlackLevels = capturedImage.BlackLevels;
        Sharpening = capturedImage.Sharpening;
        ImageCapturingStartTimeUtc = capturedImage.ImageCapturingStartTimeUtc;
        ImageCapturingEndTimeUtc = capturedImage.ImageCapturingEndTimeUtc;
    }

    public ReadOnlyDictionary<string, string> ToReadOnlyDictionary(InstrumentSettingsJson instrumentSettings)
    {
        // Dictionary.Add throws on a repeated key, so each key added below must stay unique.
        var values = new System.Collections.Generic.Dictionary<string, string>();
        // Example: well row 2, column 5, no subwell and channel X give "Row 2 Column 5 X"; with
        // subwell A the title is "Row 2 Column 5 Subwell A X".
        values.Add("Title",
            string.IsNullOrEmpty(ImagingSubwell)
                ? $"Row {ImagingWellRow} Column {ImagingWellColumn} {FilterName}"
                : $"Row {ImagingWellRow} Column {ImagingWellColumn} Subwell {ImagingSubwell} {FilterName}");
        values.Add("Software", $"FenteNex CSW {AssemblyUtil.GetVersion()}");
        // Version and type are joined without a space, and a space then precedes the serial
        // number.
        values.Add("Source", $"{instrumentSettings.Version}{instrumentSettings.Type} {instrumentSettings.SerialNumber}");
        // Written as x,y,z, followed by the sector as row,column.
        values.Add($"{PREFIX}GripperPosition",$"{GripperPositionXAxis},{GripperPositionYAxis},{GripperPositionZAxis}");
        values.Add($"{PREFIX}ImagingSector",$"{ImagingSectorRow},{ImagingSectorColumn}");
        // Reference channels omit the filter names but still record when each filter was set.
        if(!IsReferenceChannel)
        {
            values.Add($"{PREFIX}EmissionFilter",EmissionFilter);
        }
        values.Add($"{PREFIX}EmissionFilterSetTime", EmissionFilterSetTimeUtc.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
        if(!IsReferenceChannel)
        {
            values.Add($"{PREFIX}ExcitationFilter",ExcitationFilter);
        }
        values.Add($"{PREFIX}ExcitationFilterSetTime",ExcitationFilterSetTimeUtc.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
        // InvariantCulture keeps the decimal separator a dot, for example 1.5 rather than 1,5.
        values.Add($"{PREFIX}LedPower",IlluminationPower.ToString(CultureInfo.InvariantCulture));
        values.Add($"{PREFIX}ImageCapturingStartTime",ImageCapturingStartTimeUtc.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
        values.Add($"{PREFIX}ImageCapturingEndTime", ImageCapturingEndTimeUtc.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
        values.Add($"{PREFIX}Gain",Gain.ToString(CultureInfo.InvariantCulture));
        values.Add($"{PREFIX}ExposureTime",ExposureTime.ToString(CultureInfo.InvariantCulture));
        // Gamma defaults to 0, not NaN, so it is written unless the camera info supplied NaN.
        if (!double.IsNaN(Gamma))
        {
            values.Add($"{PREFIX}Gamma",Gamma.ToString(CultureInfo.InvariantCulture));
        }
        values.Add($"{PREFIX}BinningMode", Binning.BinningMode.ToString());
        values.Add($"{PREFIX}BinningLevel", Binning.BinningLevel.ToString(CultureInfo.InvariantCulture));
        values.Add($"{PREFIX}BlackLevel", BlackLevels.BlackLevel.ToString(CultureInfo.InvariantCulture));
        values.Add($"{PREFIX}AnalogBlackLevelRaw", BlackLevels.AnalogBlackLevelRaw.ToString(CultureInfo.InvariantCulture));
        values.Add($"{PREFIX}DigitalBlackLevelRaw", BlackLevels.DigitalBlackLevelRaw.ToString(CultureInfo.InvariantCulture));
        values.Add($"{PREFIX}AnalogBlackLevel", BlackLevels.AnalogBlackLevel.ToString(CultureInfo.InvariantCulture));
        values.Add($"{PREFIX}DigitalBlackLevel", BlackLevels.DigitalBlackLevel.ToString(CultureInfo.InvariantCulture));
        // When Sharpening is null, all four sharpening keys are left out. Otherwise the value and
        // the threshold are each left out when they are NaN.
        if (Sharpening is not null)
        {
            // bool formats as "True" or "False".
            values.Add($"{PREFIX}SharpeningEnable", Sharpening.IsSharpeningEnable.ToString(CultureInfo.InvariantCulture));
            values.Add($"{PREFIX}SharpeningAuto", Sharpening.IsSharpeningAuto.ToString(CultureInfo.InvariantCulture));
            if (!double.IsNaN(Sharpening.SharpeningValue))
            {
                values.Add($"{PREFIX}Sharpening", Sharpening.SharpeningValue.ToString(CultureInfo.InvariantCulture));
            }
            if (!double.IsNaN(Sharpening.SharpeningThreshold))
            {
                values.Add($"{PREFIX}SharpeningThreshold", Sharpening.SharpeningThreshold.ToString(CultureInfo.InvariantCulture));
            }
        }
        // String properties that were never set stay null and are added as null values.
        values.Add($"{PREFIX}DeviceSerialNumber", DeviceSerialNumber);
        values.Add($"{PREFIX}DeviceFirmwareVersion", DeviceFirmwareVersion);
        values.Add($"{PREFIX}SensorDescription", SensorDescription);
        values.Add($"{PREFIX}DeviceModelName", DeviceModelName);
        values.Add($"{PREFIX}DeviceVendorName", DeviceVendorName);
        values.Add($"{PREFIX}DeviceTemperature", DeviceTemperature.ToString(CultureInfo.InvariantCulture));
        values.Add($"{PREFIX}DeviceUptime", DeviceUptime.ToString(CultureInfo.InvariantCulture));
        values.Add($"{PREFIX}PowerSupplyVoltage", PowerSupplyVoltage.ToString(CultureInfo.InvariantCulture));

        // Nothing else holds a reference to the wrapped dictionary, so the result cannot change
        // after it is returned.
        return new ReadOnlyDictionary<string, string>(values);
    }
    /// <summary>
    /// Supplies gamma, binning, and device identity and health fields. Its BlackLevels and
    /// Sharpening replace the frame's values if this runs after SetValuesFromCapturedImage.
    /// </summary>
    public void ReadValuesFromCameraInfo(CameraInfo cameraInfo)
    {
        Gamma = cameraInfo.Gamma;
        Binning = cameraInfo.Binning;
        BlackLevels = cameraInfo.BlackLevels;
        Sharpening = cameraInfo.Sharpening;
        DeviceSerialNumber = cameraInfo.DeviceSerialNumber;
        DeviceFirmwareVersion = cameraInfo.DeviceFirmwareVersion;
        SensorDescription = cameraInfo.SensorDescription;
        DeviceModelName = cameraInfo.DeviceModelName;
        DeviceVendorName = cameraInfo.DeviceVendorName;
        DeviceTemperature = cameraInfo.DeviceTemperature;
        DeviceUptime = cameraInfo.DeviceUptime;
        PowerSupplyVoltage = cameraInfo.PowerSupplyVoltage;
    }
}
