using System;
using System.Runtime.InteropServices;
using Flash.Common.Services.SystemInfo.Abstractions;

namespace Flash.Common.Services.SystemInfo;

public class SystemInformationProvider : ISystemInformationProvider
{
    public bool IsLinux => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

    public bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

    public void ThrowIfNotLinux()
    {
        if (!IsLinux)
        {
            throw new PlatformNotSupportedException($"Linux only, running on {RuntimeInformation.OSDescription}");
        }
    }

    public string GetSystemInformation() =>
        $"{RuntimeInformation.OSDescription} ({RuntimeInformation.OSArchitecture}), {RuntimeInformation.FrameworkDescription}, " +
        $"{Environment.ProcessorCount} processors, machine {Environment.MachineName}";
}
