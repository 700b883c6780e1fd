namespace Flash.Common.Services.SystemInfo.Abstractions;

/// <summary>
/// The operating system the control software runs on.
/// </summary>
public interface ISystemInformationProvider
{
    bool IsLinux { get; }

    bool IsWindows { get; }

    /// <summary>Operating system description, for the start-up log.</summary>
    string GetSystemInformation();

    /// <exception cref="System.PlatformNotSupportedException">when not running on Linux.</exception>
    void ThrowIfNotLinux();
}
