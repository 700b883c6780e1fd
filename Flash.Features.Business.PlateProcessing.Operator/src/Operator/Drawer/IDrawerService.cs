using Flash.DataModel.Modules;
using Flash.Module.Drawer;

namespace Flash.Features.Business.PlateProcessing.Operator.Operator.Drawer
{
    /// <summary>
    /// Drawer moves asked from outside the plate run (button, UI, service): eject/retract and home.
    /// </summary>
    public interface IDrawerService
    {
        EjectRetractCompletedResponse EjectOrRetractDrawer(IDrawerModule drawer);

        HomeCompletedResponse HomeDrawer(IDrawerModule drawer);
    }
}
