/*
 * Event data carrying the drawer module instance that was pushed, handed to DrawerPushed
 * subscribers.
 */
using Flash.DataModel.Modules;
using System;

namespace Flash.Module.Drawer
{
    public class DrawerPushedEventArgs : EventArgs
    {
        public DrawerPushedEventArgs(IModule drawer)
        {
            Drawer = drawer;
        }

        public IModule Drawer { get; }
    }
}
