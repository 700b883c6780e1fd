/*
 * Builds the error text for failed RGB sensor reads, which the sealing sensor hands to its
 * exception helper together with the result code. Two result codes get specific messages. Other
 * codes with a numeric value of four or less use the shared message from the base class, and
 * higher codes get a generic message.
 */
using System.Diagnostics.CodeAnalysis;
using Flash.Driver.Motor.ErrorMessage;
using Talbetra.Flash.Driver.Sensor;
using static InstrumentInterface.RGBSensorData;

namespace Flash.Driver.Sensor;

[SuppressMessage(category: "Maintainability", checkId: "CA1506: Class has too many dependencies", Justification = "This is to handle common error that may occur")]
internal class GetRgbSensorValueErrorMessage : TeldedexErrorMessage<eRGBSensorResultCode>
{
    protected override string GetInternalErrorMessage(eRGBSensorResultCode error)
    {
        // Switch arms are tested in order, so the two named codes keep their own text even when
        // their numeric value is within the common range.
        return error switch
        {
            eRGBSensorResultCode.SENSOR_ID_INVALID => $"[{error}] The sensor id you are trying to read is not a valid id",
            eRGBSensorResultCode.I2C => $"[{error}] Unable to reach the sensor due to communication error on I2C bus",
            _ when (uint)error <= 4 => GetCommonErrorMessage(error,
                "An error is preventing to read RGB value from the sensor"),
            _ => $"[{error}] An error is preventing to read RGB value from the sensor. No additional information about this error is available."
        };
    }
}
