/*
 * Event data holding a plate and a PlatePositionChangedOnly flag, both fixed at construction. The
 * flag is false when the argument is left out.
 */
using Flash.DataModel.Plates;
using System;

namespace Flash.DataModel.EventArguments
{
    public sealed class PlateRemovedEventArgs : EventArgs
    {
        public PlateRemovedEventArgs(IPlate plate, bool platePositionChangedOnly = false)
        {
            Plate = plate;
            PlatePositionChangedOnly = platePositionChangedOnly;
        }

        #region Properties

        public IPlate Plate { get; }

        public bool PlatePositionChangedOnly { get; }

        #endregion Properties
    }
}
