/*
 * Wraps the library's InitLib and DeinitLib calls behind IInstrumentFunctionLifecycleService and
 * logs each outcome. The instrument function is taken from the dependencies provider at
 * construction. Initialize and Shutdown both act on that same object.
 */
using Flash.Driver;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using InstrumentFunctions;
using InstrumentInterface;
using System;

namespace Flash.Driver;

public class InstrumentFunctionLifecycleService : IInstrumentFunctionLifecycleService
{
    private readonly ICSWLogger _logger;
    private readonly InstrumentInterface.InstrumentFunction _instrumentFunction;

    public InstrumentFunctionLifecycleService(ITeldedexDependenciesProvider dependenciesProvider, ICSWLogger logger)
    {
        _instrumentFunction = dependenciesProvider.InstrumentFunction;
        _logger = logger;
    }

    /// <summary>
    /// The already-initialized warning also returns true, so repeated calls succeed; any other code
    /// is logged as an error and yields false.
    /// </summary>
    public bool Initialize()
    {
        var initReturn = _instrumentFunction.InitLib();

        switch (initReturn)
        {
            case ((int)eRETURN_VALUES.IF_NO_ERROR):
                _logger.LogInfo($"Initializing instrument function returns no error ({(eRETURN_VALUES)initReturn})");
                return true;
            case ((int)eRETURN_VALUES.IF_WARN_ALREADY_INITIALIZED):
                _logger.LogWarn($"Instrument function is already initialized");
                return true;
            default:
                var errorMsg = "[" + this.GetType().Name + "] InitLib returns error, errorCode:";
                _logger.LogError(GetErrorMsg(errorMsg, initReturn));
                return false;
        }
    }

    /// <summary>
    /// Reports no status to the caller; a non-zero code is only logged, with its name resolved by
    /// GetErrorMsg.
    /// </summary>
    public void Shutdown()
    {
        var deinitReturn = _instrumentFunction.DeinitLib();
        if (deinitReturn != (int)eRETURN_VALUES.IF_NO_ERROR)
        {
            var errorMsg = "[" + this.GetType().Name + "] De-initializing returns error, errorCode:";
            _logger.LogInfo(GetErrorMsg(errorMsg, deinitReturn));
        }
        else
        {
            _logger.LogInfo($"De-initializing instrument function returns no error {(eRETURN_VALUES)deinitReturn}");
        }
    }

    /// <summary>
    /// Enum.TryParse accepts any numeric string, so IsDefined decides: a code named in
    /// eRETURN_VALUES prints that name, otherwise it is cast to IF_RETURN_VALUE and printed through
    /// that enum.
    /// </summary>
    private string GetErrorMsg(string errorMsg, int responseCode)
    {
        return Enum.TryParse(responseCode.ToString(), out eRETURN_VALUES parsedReturnValue) && Enum.IsDefined(typeof(eRETURN_VALUES), parsedReturnValue) ? $"{errorMsg} {parsedReturnValue}" : $"{errorMsg} {(IF_RETURN_VALUE)responseCode}";
    }
}
