/*
 * Turns a read-parameter result code into a message starting with the bracketed code, with
 * dedicated text for an invalid index and an EEPROM read failure.
 */
using Flash.Driver.Motor.ErrorMessage;
using InstrumentInterface;

namespace Talbetra.Flash.Driver.Memory;

internal class ReadParameterErrorMessage : TeldedexErrorMessage<ReadParameterData.eReadParameterResultCode>
{
    /// <summary>
    /// Specific codes match first, then unsigned values up to 4 go to the base class's common
    /// message, and everything else gets the fallback with no extra detail.
    /// </summary>
    protected override string GetInternalErrorMessage(ReadParameterData.eReadParameterResultCode error)
    {
        return error switch
        {
            ReadParameterData.eReadParameterResultCode.ERR_INDEX_OUT_OF_RANGE
                => $"[{error}] The index you are trying to read is not a valid index",
            ReadParameterData.eReadParameterResultCode.ERR_READING_EEPROM
                => $"[{error}] Unable to read a parameter due to unable to read EEPROM",
            _ when (uint)error <= 4u
                => GetCommonErrorMessage(error, "An error is preventing to read a parameter from EEPROM"),
            _
                => $"[{error}] An error is preventing to read a parameter from EEPROM. No additional information about this error is available."
        };
    }
}
