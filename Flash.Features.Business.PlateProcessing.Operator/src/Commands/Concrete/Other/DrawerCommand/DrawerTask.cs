/*
 * Immutable task data naming a drawer by number and the drawer action type, both fixed at
 * construction.
 */
using Flash.DataModel.Tasks;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Other.DrawerCommand
{
    public sealed class DrawerTask : TaskBase
    {
        public DrawerTask(DrawerTaskType type, int drawerID)
        {
            Type = type;
            DrawerID = drawerID;
        }

        public DrawerTaskType Type { get; }
        public int DrawerID { get; }
    }
}
