/*
 * Reads 32-bit values from the instrument's parameter memory: ReadUInt asks ReadParameter for the
 * raw value, throws when the device reports anything but success, and reverses the byte order when
 * the setting asks for it.
 */
using InstrumentInterface;
using Talbetra.Flash.Driver.Memory;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Common.Logger;

namespace Flash.Driver.Memory;

internal class TeldedexEEPROM : TeldedexDevice, IEepromMemory
{
    private readonly bool _reverseEndianness;
    private readonly ICSWLogger _logger;

    public TeldedexEEPROM(InstrumentFunction instrumentFunction, EEPROMSetting setting, ICSWLogger logger)
        : base(instrumentFunction, setting, new DeviceDiagnosticInfo(), logger, false)
    {
        _logger = logger;
        _reverseEndianness = setting.ReverseEndianness;
    }

    public uint ReadUInt(int index)
    {
        var resultCode = ReadParameter(index, out uint value);
        if (resultCode != ReadParameterData.eReadParameterResultCode.eSuccess)
            throw new TeldedexExceptionHelper<ReadParameterData.eReadParameterResultCode>(this).CreateException(resultCode, new ReadParameterErrorMessage());

        return _reverseEndianness ? SwapBytes(value) : value;
    }

    private ReadParameterData.eReadParameterResultCode ReadParameter(int index, out uint value)
    {
        // The index is narrowed to 16 bits by the ushort cast, so it must lie in 0 to 65535 to be
        // sent unchanged.
        var data = new ReadParameterData(DeviceID) { ParameterIndex = (ushort)index };

        _logger.LogDebug($"TeldedexInstrument, ReadParameter REQ dev={data.deviceID} index={data.ParameterIndex}");
        // data is passed by reference, and the result code and value are read back from it after
        // the call.
        InstrumentFunctionCall(() => InstrumentFunc.ReadParameter(ref data), nameof(ReadParameter));

        _logger.LogDebug($"TeldedexInstrument, ReadParameter RES dev={data.deviceID} rtnCode={data.ResultCode} index={data.ParameterIndex} value={data.ParameterValue}");
        value = data.ParameterValue;
        return data.ResultCode;
    }

    /// <summary>
    /// Example: 0x11223344 becomes 0x33441122 after the halves swap, then 0x44332211 once the bytes
    /// within each half swap, a full byte reversal.
    /// </summary>
    private static uint SwapBytes(uint x)
    {
        // swap adjacent 16-bit blocks
        x = (x >> 16) | (x << 16);
        // swap adjacent 8-bit blocks
        return ((x & 0xFF00FF00) >> 8) | ((x & 0x00FF00FF) << 8);
    }
}
