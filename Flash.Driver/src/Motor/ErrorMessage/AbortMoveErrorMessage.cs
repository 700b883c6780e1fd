/*
 * Turns an abort-move result code into a bracketed, readable message, handing the five shared
 * codes to the common formatter and writing its own text for the rest.
 */
using static InstrumentInterface.AbortMotorMoveData;

namespace Flash.Driver.Motor.ErrorMessage;

internal class AbortMoveErrorMessage : TeldedexErrorMessage<eAbortMotorMove>
{
    protected override string GetInternalErrorMessage(eAbortMotorMove error)
    {
        switch (error)
        {
            case eAbortMotorMove.ABORT_MOVE_GENERIC_ERROR:
            case eAbortMotorMove.ABORT_MOVE_RESULT_INVALID_COMMAND:
            case eAbortMotorMove.ABORT_MOVE_NOT_ALLOWED:
            case eAbortMotorMove.ABORT_MOVE_RESULT_BUSY:
            case eAbortMotorMove.ABORT_MOVE_SUCCESS:
                // These shared codes are passed on with a context phrase, and the base class picks
                // the wording by the code's integer value.
                return GetCommonErrorMessage(error, "An error is preventing the motor from aborting a movement.");
            case eAbortMotorMove.ABORT_MOVE_NOT_PROCESSING:
                return $"[{error}] An abort move was commanded while no movement command is active";
            case eAbortMotorMove.ABORT_MOVE_UNKNOWN:
            default:
                return $"[{error}] An error is preventing the motor from aborting a movement";
        }
    }
}
