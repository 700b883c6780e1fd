/*
 * Produces the message for a limit-switch move result; four state and range failures share one
 * template that names the code, and anything unmatched falls to a generic sentence.
 */
using static InstrumentInterface.MotorLimitswitchMoveData;

namespace Flash.Driver.Motor.ErrorMessage;

internal class LimitSwitchMoveErrorMessage : TeldedexErrorMessage<eMotorLimitsMoveResult>
{
    protected override string GetInternalErrorMessage(eMotorLimitsMoveResult error)
    {
        switch (error)
        {
            case eMotorLimitsMoveResult.eGenericError:
            case eMotorLimitsMoveResult.eInvalidCommand:
            case eMotorLimitsMoveResult.eCommandNotAllowed:
            case eMotorLimitsMoveResult.eBusy:
            case eMotorLimitsMoveResult.eSuccess:
                return GetCommonErrorMessage(error, "An error is preventing the motor to perform limit switch move.");
            case eMotorLimitsMoveResult.eMoveAlreadyStarted:
            case eMotorLimitsMoveResult.eMotorNotInitialized:
            case eMotorLimitsMoveResult.eUnconnectedDriver:
            case eMotorLimitsMoveResult.eInvalidMoveRange:
                // Example: eInvalidMoveRange gives "[eInvalidMoveRange] The motor is prevented to
                // perform limit switch move due to eInvalidMoveRange".
                return $"[{error}] The motor is prevented to perform limit switch move due to {error}";
            case eMotorLimitsMoveResult.eUnknown:
            default:
                // Also catches values outside the declared cases, which interpolate as their
                // number.
                return $"[{error}] An error is preventing the motor to perform limit switch move. No detailed information about this error is available.";
        }
    }
}
