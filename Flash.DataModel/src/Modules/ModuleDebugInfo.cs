/*
 * Immutable key and text pair for module debug output, rendered as "Key: Info".
 */
namespace Flash.DataModel.Modules;

public sealed class ModuleDebugInfo
{
    public ModuleDebugInfo(string key, string info)
    {
        Key = key;
        Info = info;
    }

    public string Info { get; }

    public string Key { get; }

    public override string ToString()
    {
        return Key + ": " + Info;
    }
}
