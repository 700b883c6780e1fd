/*
 * Event data with no fields; the event being raised is the whole signal.
 */
using System;

namespace Flash.DataModel.EventArguments
{
    public class NorvoLioDownEventArgs : EventArgs
    {
        #region Constructors

        public NorvoLioDownEventArgs()
        {
        }

        #endregion Constructors

    }
}
