/*
 * Immutable event data holding one flag, set at construction, that tells whether the instrument is
 * on a remote connection.
 */
using System;

namespace Flash.DataModel.EventArguments
{
    public class InstrumentRemoteConnectionEventArgs : EventArgs
    {
        #region Constructors

        public InstrumentRemoteConnectionEventArgs(bool isOnRemoteConnection)
        {
            IsOnRemoteConnection = isOnRemoteConnection;
        }

        #endregion Constructors

        #region Properties

        public bool IsOnRemoteConnection { get; }

        #endregion Properties
    }
}
