using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Debugging.ModuleDebugInfoDump;

/// <summary>
/// Writes every module's debug information to the log (done when a module faults).
/// </summary>
public interface IModulesDebugInfosDumper
{
    void Dump(ICSWLogger logger);
}
