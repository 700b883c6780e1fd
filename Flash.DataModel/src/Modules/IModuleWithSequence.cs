namespace Flash.DataModel.Modules;

/// <summary>
/// A module that runs its moves from sequence files.
/// </summary>
public interface IModuleWithSequence : IModule
{
    void RunSequence(string sequenceName);
}
