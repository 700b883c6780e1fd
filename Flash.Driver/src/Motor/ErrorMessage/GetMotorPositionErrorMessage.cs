/*
 * Builds the message for a failed get-position command, using shared wording for the generic codes
 * and specific text for an invalid measurement method.
 */
using static InstrumentInterface.GetMotorPositionData;

namespace Flash.Driver.Motor.ErrorMessage;

internal class GetMotorPositionErrorMessage : TeldedexErrorMessage<eGetMotorPositionResultCode>
{
    protected override string GetInternalErrorMessage(eGetMotorPositionResultCode error)
    {
        switch (error)
        {
            case eGetMotorPositionResultCode.eGenericError:
            case eGetMotorPositionResultCode.eInvalidCommand:
            case eGetMotorPositionResultCode.eCommandNotAllowed:
            case eGetMotorPositionResultCode.eBusy:
            case eGetMotorPositionResultCode.eSuccess:
                // The base class appends a comma and its own clause after this context, such as
                // "the command was sent while the device is busy.", behind the bracketed code
                // name.
                return GetCommonErrorMessage(error, "Unable to get motor position.");
            case eGetMotorPositionResultCode.eInvalidMotorPositionMethod:
                return $"[{error}] Unable to get motor position, the requested position measurement method is invalid";
            case eGetMotorPositionResultCode.eUnknown:
            default:
                return $"[{error}] Unable to get motor position. No other information is available for this error.";
        }
    }
}
