using System;
using System.Reflection;

namespace Flash.Utils.Application
{
    public static class AssemblyUtil
    {
        /// <summary>
        ///     Version of the running program (the entry assembly).
        /// </summary>
        public static Version GetVersion()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
        }
    }
}
