using System;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Hosting;

namespace Ralsatra.CommonInterfaces.Common.Helpers
{
    public static class EnvironmentHelper
    {
        public static string GetEnvironmentName()
        {
            var name = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
            if (string.IsNullOrWhiteSpace(name))
            {
                name = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT");
            }

            return string.IsNullOrWhiteSpace(name) ? Environments.Production : name;
        }

        public static string GetOsPlatform()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return "Windows";
            }

            return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "OSX" : "Linux";
        }
    }
}
