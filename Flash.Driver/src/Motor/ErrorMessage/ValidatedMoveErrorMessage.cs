/*
 * Converts a validated-move result code to text, sending shared command codes to the common
 * formatter and reporting state, distance and window failures through a template that repeats the
 * code name.
 */
using static InstrumentInterface.MotorValidatedMoveData;

namespace Flash.Driver.Motor.ErrorMessage;

internal class ValidatedMoveErrorMessage : TeldedexErrorMessage<eMotorValidateMoveResultCode>
{
    protected override string GetInternalErrorMessage(eMotorValidateMoveResultCode error)
    {
        switch (error)
        {
            case eMotorValidateMoveResultCode.eGenericError:
            case eMotorValidateMoveResultCode.eInvalidCommand:
            case eMotorValidateMoveResultCode.eCommandNotAllowed:
            case eMotorValidateMoveResultCode.eBusy:
            case eMotorValidateMoveResultCode.eSuccess:
                // These codes are mapped by integer value onto the common result enum inside the
                // base class, which appends a clause to this context.
                return GetCommonErrorMessage(error, "An error is preventing the motor to perform validated move.");
            case eMotorValidateMoveResultCode.eMoveAlreadyStarted:
            case eMotorValidateMoveResultCode.eMotorNotInitialized:
            case eMotorValidateMoveResultCode.eUnconnectedDriver:
            case eMotorValidateMoveResultCode.eInvalidcDistance:
            case eMotorValidateMoveResultCode.eInvalidWindow:
                // Example: eInvalidWindow yields "[eInvalidWindow] The motor is unable to start
                // validated movement due to eInvalidWindow".
                return $"[{error}] The motor is unable to start validated movement due to {error}";
            case eMotorValidateMoveResultCode.eUnknown:
            default:
                return $"[{error}] An error is preventing the motor to perform validated move. No additional information about this error is available";
        }
    }
}
