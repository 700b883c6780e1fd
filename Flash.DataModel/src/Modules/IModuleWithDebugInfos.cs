using System.Collections.Generic;

namespace Flash.DataModel.Modules;

public interface IModuleWithDebugInfos
{
    IReadOnlyList<ModuleDebugInfo> GetDebugInfos();
}
