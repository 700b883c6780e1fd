/*
 * Maps a set-serial-number result code to a bracket-tagged message, with specific text for illegal
 * characters and flash-write failures.
 */
using InstrumentInterface;
using Flash.Driver.Motor.ErrorMessage;

namespace Flash.Driver;

internal class SetSerialNumberErrorMessage : TeldedexErrorMessage<SetSerialNumberData.eSetSerialNumberResult>
{
    /// <summary>
    /// The cast to uint sends any negative code past the common range, so it lands on the fallback;
    /// codes 0 through 4 go to the base class's shared message.
    /// </summary>
    protected override string GetInternalErrorMessage(SetSerialNumberData.eSetSerialNumberResult error)
    {
        return error switch
        {
            SetSerialNumberData.eSetSerialNumberResult.ERR_ILLEGAL_CHARACTERS => $"[{error}] Unable to write serial number, the given characters are invalid.",
            SetSerialNumberData.eSetSerialNumberResult.ERR_WRITE_TO_FLASH_MEMORY => $"[{error}] Unable to write serial number, there was an error writing to the flash memory.",
            _ when (uint)error <= 4u => GetCommonErrorMessage(error, "Unable to set serial number of the device."),
            _ => $"[{error}] Unable to write serial number, there is no more information about this error."
        };
    }
}
