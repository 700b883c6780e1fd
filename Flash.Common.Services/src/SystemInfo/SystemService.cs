using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.SystemInfo.Abstractions;
using Talbetra.Flash.Common.Linux.Processes;
using Talbetra.Flash.Common.Logger;

namespace Flash.Common.Services.SystemInfo;

/// <summary>
/// The device name is the host name; it is set through hostnamectl as super user.
/// </summary>
internal sealed class SystemService : ISystemService
{
    // RFC 1123 host name label: letters, digits and inner hyphens.
    private static readonly Regex HostNameRegex = new("^[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?$");

    private readonly ICSWLogger _logger;
    private readonly IProcessLauncher _processLauncher;
    private readonly ISystemInformationProvider _systemInformationProvider;

    public SystemService(ICSWLogger logger, IProcessLauncher processLauncher, ISystemInformationProvider systemInformationProvider)
    {
        _logger = logger;
        _processLauncher = processLauncher;
        _systemInformationProvider = systemInformationProvider;
    }

    public ServiceResponse<string> GetDeviceName()
    {
        try
        {
            return new ServiceResponse<string>(ServiceResponseCode.OK, Dns.GetHostName());
        }
        catch (Exception ex)
        {
            _logger.LogException("Unable to get host name.", ex);
            return new ServiceResponse<string>(ServiceResponseCode.GetHostNameFailed, null);
        }
    }

    public Task<ServiceResponse.ServiceResponse> SetDeviceNameAsync(string deviceName)
    {
        if (deviceName == null || !HostNameRegex.IsMatch(deviceName))
        {
            _logger.LogWarn($"Invalid device name: '{deviceName}'.");
            return Task.FromResult(new ServiceResponse.ServiceResponse(ServiceResponseCode.SetHostNameFailed));
        }

        return Task.Run(() =>
        {
            try
            {
                _systemInformationProvider.ThrowIfNotLinux();
                var result = _processLauncher.RunToCompletionAsSuperUser("hostnamectl", "set-hostname " + deviceName);
                if (result.ExitCode == 0)
                {
                    _logger.LogInfo($"Device name set to '{deviceName}'.");
                    return new ServiceResponse.ServiceResponse(ServiceResponseCode.OK);
                }

                _logger.LogError($"Setting device name failed: {result.StandardError}");
            }
            catch (Exception ex)
            {
                _logger.LogException("Setting device name failed.", ex);
            }

            return new ServiceResponse.ServiceResponse(ServiceResponseCode.SetHostNameFailed);
        });
    }
}
