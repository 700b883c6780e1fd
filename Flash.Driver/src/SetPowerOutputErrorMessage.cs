/*
 * Maps a set-digital-power-output result code to a message tagged with the bracketed code, with
 * its own text for out-of-range requests.
 */
using Flash.Driver.Motor.ErrorMessage;
using InstrumentInterface;

namespace Flash.Driver;

internal class SetPowerOutputErrorMessage : TeldedexErrorMessage<DigitalPowerOutputData.eSetDigitalPowerOutputResultCode>
{
    /// <summary>
    /// Other codes with unsigned value up to 4 use the base class's common message; the rest get a
    /// fixed fallback.
    /// </summary>
    protected override string GetInternalErrorMessage(DigitalPowerOutputData.eSetDigitalPowerOutputResultCode error) =>
        error switch
        {
            DigitalPowerOutputData.eSetDigitalPowerOutputResultCode.ERR_OUT_OF_RANGE =>
                $"[{error}] The requested power output state is invalid",
            _ when (uint)error <= 4u => GetCommonErrorMessage(error, "An error is preventing CSW from setting the digital power output."),
            _ => $"[{error}] An error is preventing CSW from setting the digital power output."
        };
}
