/*
 * Translates a homing result into message text: shared codes get the common wording, the three
 * failed homing procedures name themselves, and an invalid running current gets its own sentence.
 */
using InstrumentInterface;

namespace Flash.Driver.Motor.ErrorMessage;

internal class HomeMotorErrorMessage : TeldedexErrorMessage<eMotorHomeResult>
{
    protected override string GetInternalErrorMessage(eMotorHomeResult error)
    {
        switch (error)
        {
            case eMotorHomeResult.eGenericError:
            case eMotorHomeResult.eInvalidCommand:
            case eMotorHomeResult.eCommandNotAllowed:
            case eMotorHomeResult.eBusy:
            case eMotorHomeResult.eSuccess:
                return GetCommonErrorMessage(error, "An error is preventing the motor to home");
            case eMotorHomeResult.eUnableToPerformBack2HomeHomingProcedure:
            case eMotorHomeResult.eUnableToPerformHomeUsingLimitSwitchHomingProcedure:
            case eMotorHomeResult.eUnableToPerformFindHomeHomingProcedure:
                // The enum name fills both the prefix and the cause, so
                // eUnableToPerformFindHomeHomingProcedure yields
                // "[eUnableToPerformFindHomeHomingProcedure] The motor is unable to move to home
                // due to eUnableToPerformFindHomeHomingProcedure".
                return $"[{error}] The motor is unable to move to home due to {error} ";
            case eMotorHomeResult.eInvalidRunningCurrent:
                return $"[{error}] Home motor was commanded with invalid homing running current";
            case eMotorHomeResult.eUnknown:
            default:
                // Covers eUnknown and any value not listed above.
                return $"[{error}] An error is preventing the motor to home. No detailed description for this error is available. ";
        }
    }
}
