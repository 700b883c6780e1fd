namespace InstrumentFunctions
{
    using System;
    using System.Threading;
    using Communication;

    internal partial class CanOpenCommunication
    {
        /// <summary>
        /// CanOpen working thread: flushes the mailbox of the CanOpen shared library so that received
        /// messages reach the callbacks, until the library is de-initialized.
        /// </summary>
        private void CO_Work()
        {
            m_FlushMBoxActive = true;

            try
            {
                while (m_FlushMBoxActive)
                {
                    SafeNativeMethods.CO_FlushMbox();
                    Thread.Sleep(HANDLE_RECEIVE_DELAY);
                }
            }
            catch (ThreadInterruptedException)
            {
                m_logger.LogVerbose("IF_Lib - CanOpen working thread interrupted.");
            }
            catch (Exception ex)
            {
                m_logger.LogException(ex);
            }

            m_logger.LogVerbose("IF_Lib - Exit CanOpen working thread loop.");
        }
    }
}
