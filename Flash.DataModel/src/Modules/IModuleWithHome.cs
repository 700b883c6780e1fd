/*
 * Adds homing to modules; the default HomeIfNeeded just calls Home.
 */
namespace Flash.DataModel.Modules
{
    public interface IModuleWithHome: IModule, IModuleWithDebugInfos
    {
        void Home();

        public void HomeIfNeeded()
        {
            Home();
        }
    }
}
