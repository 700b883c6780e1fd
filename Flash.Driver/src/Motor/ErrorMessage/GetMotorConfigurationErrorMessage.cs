/*
 * Maps a get-configuration result code to a message prefixed by the code's enum name in brackets,
 * for example "[eMotorNotInitialized] Unable to get motor configuration due to...".
 */
using static InstrumentInterface.GetMotorConfigurationData;

namespace Flash.Driver.Motor.ErrorMessage;

internal class GetMotorConfigurationErrorMessage : TeldedexErrorMessage<eMotorConfigResultCode>
{
    protected override string GetInternalErrorMessage(eMotorConfigResultCode error)
    {
        switch (error)
        {
            case eMotorConfigResultCode.eGenericError:
            case eMotorConfigResultCode.eInvalidCommand:
            case eMotorConfigResultCode.eCommandNotAllowed:
            case eMotorConfigResultCode.eBusy:
            case eMotorConfigResultCode.eSuccess:
                return GetCommonErrorMessage(error, "Unable to get motor configuration");
            case eMotorConfigResultCode.eMotorNotInitialized:
                return $"[{error}] Unable to get motor configuration due to the motor was not initialized";
            case eMotorConfigResultCode.eUnknown:
            default:
                // Also reached by any value outside the listed cases; an undefined value prints as
                // its number inside the brackets.
                return $"[{error}] Unable to get motor configuration.";
        }
    }
}
