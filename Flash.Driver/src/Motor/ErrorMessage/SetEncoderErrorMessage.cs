/*
 * Maps an encoder-configuration result code to a message, routing the five shared codes through
 * the common formatter and giving an invalid parameter its own sentence.
 */
using static InstrumentInterface.EncoderConfigurationData;

namespace Flash.Driver.Motor.ErrorMessage;

internal class SetEncoderErrorMessage : TeldedexErrorMessage<eEncoderConfigResultCode>
{
    protected override string GetInternalErrorMessage(eEncoderConfigResultCode error)
    {
        switch (error)
        {
            case eEncoderConfigResultCode.eEncoderGenericError:
            case eEncoderConfigResultCode.eEncoderInvalidCommand:
            case eEncoderConfigResultCode.eEncoderCommandNotAllowed:
            case eEncoderConfigResultCode.eEncoderBusy:
            case eEncoderConfigResultCode.eEncoderSuccess:
                // The base class chooses the clause by casting this code's integer value to the
                // common result enum.
                return GetCommonErrorMessage(error, "An error is preventing the motor's encoder to be configured");
            case eEncoderConfigResultCode.eEncoderInvalidParameter:
                return $"[{error}] The motor encoder is configured with an invalid parameter";
            case eEncoderConfigResultCode.eEncoderUnknown:
            default:
                // Covers eEncoderUnknown and any unlisted value.
                return $"[{error}] An error is preventing the motor's encoder to be configured";
        }
    }
}
