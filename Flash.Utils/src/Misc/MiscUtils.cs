/*
 * Runs a caller's action under guard. TryCatchAction passes any exception to a handler and returns
 * false. TryLockAction runs the action only if it gets a monitor lock on sync within the timeout.
 */
using System;
using System.Threading;

namespace Flash.Utils.Misc
{
    public static class MiscUtils
    {

        public static bool TryCatchAction(Action method, Action<Exception> exceptionHandler)
        {
            if (method == null)
            {
                throw new ArgumentNullException(nameof(method));
            }
            if (exceptionHandler == null)
            {
                throw new ArgumentNullException(nameof(exceptionHandler));
            }

            try
            {
                method();
                return true;
            }
            catch (Exception e)
            {
                // An exception thrown by the handler itself is swallowed, so the method still
                // returns false instead of throwing.
                try
                {
                    exceptionHandler(e);
                }
                catch
                {
                }

                return false;
            }
        }


        public static bool TryLockAction(object sync, TimeSpan timeout, Action method)
        {
            if (sync == null) throw new ArgumentNullException(nameof(sync));
            if (method == null) throw new ArgumentNullException(nameof(method));
            // Passed by ref so the finally block knows whether Exit is owed, even if TryEnter or
            // method throws.
            var lockWasTaken = false;
            try
            {
                Monitor.TryEnter(sync, timeout, ref lockWasTaken);
                if (lockWasTaken)
                {
                    method();
                }

                // False means the lock was not taken in time and method did not run; an exception
                // from method propagates after the lock is released.
                return lockWasTaken;
            }
            finally
            {
                if (lockWasTaken) Monitor.Exit(sync);
            }
        }
    }
}
