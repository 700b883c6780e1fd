/*
 * Event data holding a plate and a WithNotification flag. Unlike PlateRemovedEventArgs, the flag
 * has no default, so every caller must set it.
 */
using Flash.DataModel.Plates;
using System;

namespace Flash.DataModel.EventArguments
{
    public sealed class PlateStateChangedEventArgs : EventArgs
    {
        public PlateStateChangedEventArgs(IPlate plate, bool withNotification)
        {
            Plate = plate;
            WithNotification = withNotification;
        }

        #region Properties

        public IPlate Plate { get; }

        public bool WithNotification { get; }

        #endregion Properties
    }
}
