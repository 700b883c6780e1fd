/*
 * Builds named, unstarted background threads. Such a thread does not keep the process alive once
 * all foreground threads end, and callers must call Start themselves.
 */
using System.Threading;

namespace Talbetra.Flash.Common
{
    public static class ThreadHelper
    {
        public static Thread CreateBgThread(ThreadStart threadStart, string name)
        {
            return new Thread(threadStart) { IsBackground = true, Name = name };
        }

        public static Thread CreateBgThread(ParameterizedThreadStart parameterizedThreadStart, string name)
        {
            return new Thread(parameterizedThreadStart) { IsBackground = true, Name = name };
        }
    }
}
