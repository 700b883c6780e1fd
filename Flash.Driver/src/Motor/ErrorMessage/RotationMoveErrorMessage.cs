/*
 * Supplies rotation-move error text: common codes are worded by the base class with this context,
 * and the four state or rotation failures reuse one template that states the code name as the
 * cause.
 */
using static InstrumentInterface.MotorRotationMoveData;

namespace Flash.Driver.Motor.ErrorMessage;

internal class RotationMoveErrorMessage : TeldedexErrorMessage<eMotorRotationMoveResultCode>
{
    protected override string GetInternalErrorMessage(eMotorRotationMoveResultCode error)
    {
        switch (error)
        {
            case eMotorRotationMoveResultCode.eGenericError:
            case eMotorRotationMoveResultCode.eInvalidCommand:
            case eMotorRotationMoveResultCode.eCommandNotAllowed:
            case eMotorRotationMoveResultCode.eBusy:
            case eMotorRotationMoveResultCode.eSuccess:
                return GetCommonErrorMessage(error, "An error is preventing the motor to do a rotation move");
            case eMotorRotationMoveResultCode.eMoveAlreadyStarted:
            case eMotorRotationMoveResultCode.eMotorNotInitialized:
            case eMotorRotationMoveResultCode.eUnconnectedDriver:
            case eMotorRotationMoveResultCode.eInvalidRotation:
                // With eInvalidRotation the result is "[eInvalidRotation] The motor is prevented
                // to do a rotation move due to eInvalidRotation".
                return $"[{error}] The motor is prevented to do a rotation move due to {error}";
            case eMotorRotationMoveResultCode.eUnknown:
            default:
                // The default also covers values missing from the enum, printed numerically in the
                // brackets.
                return $"[{error}] An error is preventing the motor to do a rotation move. No addition information about this error is available.";
        }
    }
}
