/*
 * Builds named background threads without starting them, so the caller must call Start. Background
 * threads do not keep the process alive at exit.
 */
using System.Threading;

namespace Flash.Utils.Misc
{
    public static class ThreadHelper
    {

        public static Thread CreateBgThread(ThreadStart threadStart, string name)
        {
            var thread = new Thread(threadStart)
            {
                IsBackground = true,
                Name = name
            };

            return thread;
        }

        /// <summary>
        /// Same as the overload above, for a start method that takes the object passed to Start.
        /// </summary>
        public static Thread CreateBgThread(ParameterizedThreadStart parameterizedThreadStart, string name)
        {
            var thread = new Thread(parameterizedThreadStart)
            {
                IsBackground = true,
                Name = name
            };

            return thread;
        }

    }
}
