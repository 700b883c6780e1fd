namespace Flash.Common.Services.SystemInfo.Abstractions;

/// <summary>
/// The operating system the service runs on.
/// </summary>
public interface ISystemInformationProvider
{
    bool IsLinux { get; }

    bool IsWindows { get; }

    /// <summary>
    /// Throws <see cref="System.PlatformNotSupportedException"/> when not on Linux.
    /// </summary>
    void ThrowIfNotLinux();

    string GetSystemInformation();
}
