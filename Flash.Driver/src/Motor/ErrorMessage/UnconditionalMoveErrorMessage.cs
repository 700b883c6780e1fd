/*
 * Gives the message for an unconditional-move result: the five shared codes get common wording
 * with this context, and state or distance failures use one template naming the code as the cause.
 */
using static InstrumentInterface.MotorUnconditionalMoveData;

namespace Flash.Driver.Motor.ErrorMessage;

internal class UnconditionalMoveErrorMessage : TeldedexErrorMessage<eMotorUnconditionalMoveResult>
{
    protected override string GetInternalErrorMessage(eMotorUnconditionalMoveResult error)
    {
        switch (error)
        {
            case eMotorUnconditionalMoveResult.eGenericError:
            case eMotorUnconditionalMoveResult.eInvalidCommand:
            case eMotorUnconditionalMoveResult.eCommandNotAllowed:
            case eMotorUnconditionalMoveResult.eBusy:
            case eMotorUnconditionalMoveResult.eSuccess:
                return GetCommonErrorMessage(error, "An error is preventing the motor to perform unconditional move.");
            case eMotorUnconditionalMoveResult.eMoveAlreadyStarted:
            case eMotorUnconditionalMoveResult.eMotorNotInitialized:
            case eMotorUnconditionalMoveResult.eUnconnectedDriver:
            case eMotorUnconditionalMoveResult.eInvalidDistance:
                // For eInvalidDistance this returns "[eInvalidDistance] The motor is prevented
                // from performing unconditional move due to eInvalidDistance".
                return $"[{error}] The motor is prevented from performing unconditional move due to {error}";
            case eMotorUnconditionalMoveResult.eUnknown:
            default:
                // Reached by eUnknown and by any value outside the listed cases, which prints as
                // its number.
                return $"[{error}] An error is preventing the motor to perform unconditional move. No additional information about this error is available.";
        }
    }
}
