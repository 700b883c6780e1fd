/*
 * Configuration base whose subclasses must each produce a partial instance of their own type.
 */
namespace Flash.Common.Configuration
{
    public abstract class ModuleConfigJson<T> : ConfigJson where T : ModuleConfigJson<T>, new()
    {
        public abstract T CreatePartialInstance();
    }
}
