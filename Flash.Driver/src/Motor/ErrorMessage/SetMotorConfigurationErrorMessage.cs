/*
 * Explains why a set-motor-configuration command failed: a group of shared codes goes to the
 * common formatter, each rejected setting (limits, currents, micro steps, home offset, stall guard
 * parameter) has its own sentence, and firmware mismatch and driver communication failures are
 * reported separately.
 */
using static InstrumentInterface.SetMotorConfigurationData;

namespace Flash.Driver.Motor.ErrorMessage;

internal class SetMotorConfigurationErrorMessage : TeldedexErrorMessage<eMotorConfigResultCode>
{
    protected override string GetInternalErrorMessage(eMotorConfigResultCode error)
    {
        switch (error)
        {
            case eMotorConfigResultCode.eGenericError:
            case eMotorConfigResultCode.eInvalidCommand:
            case eMotorConfigResultCode.eCommandNotAllowed:
            case eMotorConfigResultCode.eBusy:
            case eMotorConfigResultCode.eMotorNotInitialized:
                // The base class translates each of these by integer value into the common result
                // enum; a value matching none of its five cases comes back as "Unknown common
                // error" followed by the code name, without this context.
                return GetCommonErrorMessage(error, "Unable to Set Motor Configuration");
            case eMotorConfigResultCode.eInvalidLimits:
                return $"[{error}] Set motor configuration was commanded with invalid limits value";
            case eMotorConfigResultCode.eInvalidTravelCurrent:
                return $"[{error}] Set motor configuration was commanded with invalid travel current";
            case eMotorConfigResultCode.eInvalidHoldCurrent:
                return $"[{error}] Set motor configuration was commanded with invalid hold current";
            case eMotorConfigResultCode.eInvalidMicroStep:
                return $"[{error}] Set motor configuration was commanded with invalid micro steps";
            case eMotorConfigResultCode.eInvalidHomeOffset:
                return $"[{error}] Set motor configuration was commanded with invalid home offset";
            case eMotorConfigResultCode.eIncompatibleMotorFwVersion:
                return $"[{error}] The motor driver is not compatible with the current FW version";
            case eMotorConfigResultCode.eDriverCommError:
                return $"[{error}] The FW is unable to reach motor driver due to communication error";
            case eMotorConfigResultCode.eInvalidStallGuardParameter:
                return $"[{error}] Set motor configuration was commanded with invalid stallguard parameter";
            default:
                // There is no explicit unknown case here, so every value not listed above lands in
                // this default, named in the brackets or shown as a number if undefined.
                return $"[{error}] Unable to Set Motor Configuration. No detailed information is available";
        }
    }
}
