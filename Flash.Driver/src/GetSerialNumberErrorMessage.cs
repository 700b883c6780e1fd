/*
 * Turns a get-serial-number result code into a message prefixed with the bracketed code,
 * specializing the base class's lookup for this operation.
 */
using Flash.Driver.Motor.ErrorMessage;
using InstrumentInterface;

namespace Flash.Driver;

internal class GetSerialNumberErrorMessage : TeldedexErrorMessage<GetSerialNumberData.eGetSerialNumberResultCode>
{
    /// <summary>
    /// Codes whose unsigned value is at most 4 go to the base class's common message with this
    /// operation's text; others get the generic fallback.
    /// </summary>
    protected override string GetInternalErrorMessage(GetSerialNumberData.eGetSerialNumberResultCode error) =>
        error switch
        {
            GetSerialNumberData.eGetSerialNumberResultCode.ERR_DEVICE_IN_SERVICE_MODE =>
                $"[{error}] Well this is awkward, this should be ignored and the serial number should be set to an empty string, not treated as an error. Please report this as a bug",
            _ when (uint)error <= 4u => GetCommonErrorMessage(error, "Unable to get serial number of the device."),
            _ => $"[{error}] Unable to get serial number of the device. No further information is available for this error."
        };
}
