/*
 * Base for builders that hold a module's settings and dependency provider; the public Build passes
 * the stored Settings to the subclass's Build overload on each call.
 */
using Flash.Driver;

namespace Flash.Module.Common
{
    public abstract class ModuleBuilder<TModule, TModuleSetting>
    {
        protected abstract TModule Build(TModuleSetting setting);

        protected ModuleBuilder(TModuleSetting settings, ITeldedexDependenciesProvider dependenciesProvider)
        {
            Settings = settings;
            DependenciesProvider = dependenciesProvider;
        }

        public TModuleSetting Settings { get; }
        protected ITeldedexDependenciesProvider DependenciesProvider { get; }

        public TModule Build()
        {
            return Build(Settings);
        }
    }
}
