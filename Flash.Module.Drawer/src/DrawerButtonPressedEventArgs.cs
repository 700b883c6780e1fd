/*
 * Carries the drawer module that raised a button-press event to the subscribers of that event.
 */
using System;
using Flash.DataModel.Modules;

namespace Flash.Module.Drawer
{
    public class DrawerButtonPressedEventArgs : EventArgs
    {
        public DrawerButtonPressedEventArgs(IModule drawer)
        {
            Drawer = drawer;
        }

        public IModule Drawer { get; }
    }
}
