/*
 * Base for the motor error mappers: GetErrorMessage defers to each subclass's switch, and
 * subclasses send shared result codes to GetCommonErrorMessage for uniform wording.
 */
using InstrumentInterface;
using Convert = System.Convert;

namespace Flash.Driver.Motor.ErrorMessage;

internal abstract class TeldedexErrorMessage<TError> where TError : struct, IConvertible
{
    protected abstract string GetInternalErrorMessage(TError error);

    protected string GetCommonErrorMessage(TError error, string context)
    {
        // The conversion is numeric, so a specific code counts as, say, eBusy only when its
        // integer equals eBusy's value.
        var commonError = (eResultCode)Convert.ToInt32(error);
        switch (commonError)
        {
            case eResultCode.eGenericError:
                return $"[{commonError}] {context}, a generic error has occurred.";
            case eResultCode.eInvalidCommand:
                return $"[{commonError}] {context}, the command was invalid for this device.";
            case eResultCode.eCommandNotAllowed:
                return $"[{commonError}] {context}, the command was not allowed for the current device state.";
            case eResultCode.eBusy:
                return $"[{commonError}] {context}, the command was sent while the device is busy.";
            case eResultCode.eSuccess:
                return $"[{commonError}] {context}, well this is awkward, this should never be treated as an error. Please report it as bug.";
            default:
                // Falls back to the original code's name and drops the context phrase.
                return "Unknown common error " + error;
        }
    }

    internal string GetErrorMessage(TError error)
    {
        return GetInternalErrorMessage(error);
    }
}
