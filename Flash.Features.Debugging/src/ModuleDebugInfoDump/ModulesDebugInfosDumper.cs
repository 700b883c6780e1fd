using Flash.DataModel.Modules;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Debugging.ModuleDebugInfoDump;

/// <summary>
/// Logs the debug information of the modules registered as <see cref="IModuleWithDebugInfos"/>, one block per module.
/// </summary>
public sealed class ModulesDebugInfosDumper : IModulesDebugInfosDumper
{
    private readonly IEnumerable<IModuleWithDebugInfos> _modules;

    public ModulesDebugInfosDumper(IEnumerable<IModuleWithDebugInfos> modules)
    {
        _modules = modules;
    }

    public void Dump(ICSWLogger logger)
    {
        foreach (var module in _modules)
        {
            var name = (module as IModule)?.Name ?? module.GetType().Name;
            var lines = module.GetDebugInfos().Select(info => "  " + info);
            logger.LogInfo($"Debug infos of {name}:{Environment.NewLine}{string.Join(Environment.NewLine, lines)}");
        }
    }
}
