// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
using System.Reflection;

namespace Talbetra.Common.Utility
{
    public static class AssemblyUtil
    {
        public static Assembly GetApplicationAssembly() => Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
    }
}
