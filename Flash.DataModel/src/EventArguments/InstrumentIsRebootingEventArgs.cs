/*
 * Immutable event data holding one flag, set at construction, that tells whether the instrument is
 * rebooting.
 */
using System;

namespace Flash.DataModel.EventArguments
{
    public class InstrumentIsRebootingEventArgs : EventArgs
    {
        #region Constructors

        public InstrumentIsRebootingEventArgs(bool isRebooting)
        {
            IsRebooting = isRebooting;
        }

        #endregion Constructors

        #region Properties

        public bool IsRebooting { get; }

        #endregion Properties
    }
}
