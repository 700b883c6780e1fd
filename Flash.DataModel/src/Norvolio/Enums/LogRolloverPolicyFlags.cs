using System;

namespace Flash.DataModel.Norvolio.Enums;

/// <summary>
/// Which logs of the identity server the log rollover policy applies to (client side).
/// </summary>
[Flags]
public enum LogRolloverPolicyFlags
{
    None = 0,
    AffectInstrumentFunction = 1,
    AffectHardwareDiagnostic = 2,
    // The NorvoLio server's names (sent by name on the wire).
    Memory = 4,
    Time = 8,
    All = Memory | Time
}
