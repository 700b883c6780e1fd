/*
 * Turns a position-move result into a readable message, with shared wording for common codes, a
 * cause-naming template for state failures, and dedicated sentences for bad way-point counts and
 * bad target positions.
 */
using static InstrumentInterface.StartMotorPositionMoveData;

namespace Flash.Driver.Motor.ErrorMessage;

internal class PositionMoveErrorMessage : TeldedexErrorMessage<eMotorPositionMoveResult>
{
    protected override string GetInternalErrorMessage(eMotorPositionMoveResult error)
    {
        switch (error)
        {
            case eMotorPositionMoveResult.eGenericError:
            case eMotorPositionMoveResult.eInvalidCommand:
            case eMotorPositionMoveResult.eCommandNotAllowed:
            case eMotorPositionMoveResult.eBusy:
            case eMotorPositionMoveResult.eSuccess:
                // An eSuccess reaching here gets the base class's bug-report wording, since
                // success should not be reported as a failure.
                return GetCommonErrorMessage(error, "An error is preventing the motor to move");
            case eMotorPositionMoveResult.eMoveAlreadyStarted:
            case eMotorPositionMoveResult.eMotorNotInitialized:
            case eMotorPositionMoveResult.eUnconnectedDriver:
                // Example: eUnconnectedDriver gives "[eUnconnectedDriver] The motor is unable to
                // start movement due to eUnconnectedDriver."
                return $"[{error}] The motor is unable to start movement due to {error}.";
            case eMotorPositionMoveResult.eInvalidNoOfWayPoints:
                return $"[{error}] Position move command was commanded with invalid number of way-points";
            case eMotorPositionMoveResult.eInvalidTargetPosition:
                return $"[{error}] Position move command was commanded with invalid target position";
            case eMotorPositionMoveResult.eUnknown:
            default:
                // Reached by eUnknown and any unlisted value.
                return $"[{error}] An error is preventing the motor to move. No detailed information about this error is available.";
        }
    }
}
