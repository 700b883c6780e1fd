using System;
using System.Runtime.InteropServices;
using Flash.Common.Services.SystemInfo.Abstractions;

namespace Flash.Common.Services.SystemInfo;

public sealed class SystemInformationProvider : ISystemInformationProvider
{
    public bool IsLinux => OperatingSystem.IsLinux();

    public bool IsWindows => OperatingSystem.IsWindows();

    public string GetSystemInformation() =>
        $"{RuntimeInformation.OSDescription} ({RuntimeInformation.OSArchitecture}), {RuntimeInformation.FrameworkDescription}, " +
        $"machine: {Environment.MachineName}, processors: {Environment.ProcessorCount}";

    public void ThrowIfNotLinux()
    {
        if (!IsLinux)
            throw new PlatformNotSupportedException("This operation requires Linux OS.");
    }
}
