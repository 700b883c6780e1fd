/*
 * Builds readable text for a MotorErrorCode: the code's name in upper case, a comma, then a
 * sentence describing it.
 */
namespace Talbetra.Flash.Driver.Motor
{
    public static class MotorErrorString
    {
        /// <summary>
        /// For example, StallError gives "STALLERROR, the motor is unable to move and has stopped
        /// rotating". ToUpper uses the current culture, while the fallback text uses
        /// ToUpperInvariant.
        /// </summary>
        public static string GetFriendlyErrorString(MotorErrorCode error)
        {
            return error.ToString().ToUpper() + ", " + GetErrorString(error);
        }

        /// <summary>
        /// Each listed code maps to a fixed sentence, and None still yields text, so callers always
        /// get a message.
        /// </summary>
        private static string GetErrorString(MotorErrorCode error)
        {
            switch (error)
            {
                case MotorErrorCode.None:
                    return "no error occurred";
                case MotorErrorCode.Generic:
                    return "a generic error has occurred.";
                case MotorErrorCode.LowerLimit:
                    return "the motor ran into the lower limit switch.";
                case MotorErrorCode.UpperLimit:
                    return "the motor ran into the upper limit switch.";
                case MotorErrorCode.PosErrorOnIdle:
                    return "the position error has exceeded the maximum tracking limit while the motor was idle.";
                case MotorErrorCode.PosErrorOnMove:
                    return "the position error has exceeded the maximum tracking limit while the motor was moving.";
                case MotorErrorCode.SensingDeviceError:
                    return "the encoder likely has stopped counting. An error found while reading encoder signals.";
                case MotorErrorCode.NotInitialized:
                    return "the motor was not initialized";
                case MotorErrorCode.TemperatureError:
                    return "the motor has exceeded the maximum safe temperature";
                case MotorErrorCode.StallError:
                    return "the motor is unable to move and has stopped rotating";
                case MotorErrorCode.CommunicationError:
                    return "the motor encountered driver communication issue";
                case MotorErrorCode.MovementTimeOut:
                    return "the motor movement timed-out";
                case MotorErrorCode.TargetForceNotReached:
                    return "the requested target force was not reached";
                case MotorErrorCode.LimitSwitchNotActivatedOnTarget:
                    return "the limit switch was not activated on target position";
                case MotorErrorCode.MoveInProgress:
                    return "the motor was commanded while the motor is still moving";
                case MotorErrorCode.IllegalPos:
                    return "the motor was commanded to move with invalid target position";
                case MotorErrorCode.IllegalVel:
                    return "the motor was commanded to move with invalid velocity";
                case MotorErrorCode.IllegalAcc:
                    return "the motor was commanded to move with invalid acceleration";
                case MotorErrorCode.Aborted:
                    return "the motor was aborted";
                case MotorErrorCode.Disabled:
                    return "the motor was commanded while it is in disabled state";
                case MotorErrorCode.DeviceRestarted:
                    return "the motor firmware has likely rebooted unexpectedly ";
                case MotorErrorCode.EnforcedMovementStop:
                    return "the motor movement was aborted for safety-precaution due to error on another axis";
                case MotorErrorCode.ForceValueExceededThresholdOnApproach:
                    return "the motor force has exceeded threshold on approach pressure movement";
                // Any other value lands here, including an integer cast to the enum that matches
                // no member, whose ToString is the number itself. The name is repeated, so the
                // friendly string shows it twice.
                default:
                    return "no information is currently available for this error - " + error.ToString().ToUpperInvariant() + " ";
            }
        }
    }
}
