/*
 * Maps a force-move result code to text; the shared command codes go to the common formatter,
 * while state, parameter and encoder failures all use a single template that repeats the code name
 * as the cause.
 */
using static InstrumentInterface.MotorForceMoveData;

namespace Flash.Driver.Motor.ErrorMessage;

internal class MotorForceMoveErrorMessage : TeldedexErrorMessage<eMotorForceMoveResult>
{
    protected override string GetInternalErrorMessage(eMotorForceMoveResult error)
    {
        switch (error)
        {
            case eMotorForceMoveResult.eGenericError:
            case eMotorForceMoveResult.eInvalidCommand:
            case eMotorForceMoveResult.eCommandNotAllowed:
            case eMotorForceMoveResult.eBusy:
            case eMotorForceMoveResult.eSuccess:
                // Codes in this group are converted to the common result enum by integer value, so
                // their wording comes from the base class, not from this switch.
                return GetCommonErrorMessage(error, "An error is preventing the motor to perform force move.");
            case eMotorForceMoveResult.eMoveAlreadyStarted:
            case eMotorForceMoveResult.eMotorNotInitialized:
            case eMotorForceMoveResult.eUnconnectedDriver:
            case eMotorForceMoveResult.eInvalidDirection:
            case eMotorForceMoveResult.eInvalidStepRate:
            case eMotorForceMoveResult.eInvalidTotalSteps:
            case eMotorForceMoveResult.eInvalidAcceleration:
            case eMotorForceMoveResult.eEncoderNoPositionerMove:
            case eMotorForceMoveResult.eEncoderTimeOut:
            case eMotorForceMoveResult.eEncoderNoChange:
                // For example eEncoderTimeOut yields "[eEncoderTimeOut] The motor is prevented to
                // do a force move due to eEncoderTimeOut".
                return $"[{error}] The motor is prevented to do a force move due to {error}";
            case eMotorForceMoveResult.eUnknown:
            default:
                return $"[{error}] An error is preventing the motor to perform a force move. No additional information about this error is available.";
        }
    }
}
