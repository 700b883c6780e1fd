// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Talbetra.Common.Utility
{
    public class EnvironmentSettings
    {
        private readonly Assembly _assembly;

        public EnvironmentSettings(Assembly assembly)
        {
            _assembly = assembly;
        }

        public string GetSystemInfo() =>
            $"{_assembly.GetName().Name} {_assembly.GetName().Version}; OS: {RuntimeInformation.OSDescription}; " +
            $"Runtime: {RuntimeInformation.FrameworkDescription}; Machine: {Environment.MachineName}; Processors: {Environment.ProcessorCount}";
    }
}
