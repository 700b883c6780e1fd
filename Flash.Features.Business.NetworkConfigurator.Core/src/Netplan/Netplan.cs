using System;
using System.IO;
using Talbetra.Flash.Common.Linux;
using Talbetra.Flash.Common.Linux.Processes;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.NetworkConfigurator.Core.Netplan;

/// <summary>
/// The instrument's netplan file /etc/netplan/01-netcfg.yaml, written and applied as super user.
/// </summary>
internal sealed class Netplan : INetplan
{
    private const string DIRECTORY = "/etc/netplan";
    private const string FILE_NAME = "01-netcfg.yaml";

    private readonly ICSWLogger _logger;
    private readonly IProcessLauncher _processLauncher;

    public Netplan(ICSWLogger logger, IProcessLauncher processLauncher)
    {
        _logger = logger;
        _processLauncher = processLauncher;
    }

    public bool SetConfiguration(string yaml)
    {
        var path = Path.Combine(DIRECTORY, FILE_NAME);
        try
        {
            if (!Directory.Exists(DIRECTORY) && new DirectoryInfo(DIRECTORY).CreateElevated() != 0)
            {
                _logger.LogError($"Unable to create directory '{DIRECTORY}'.");
                return false;
            }

            return ElevatedCommandUtility.FileWriteAllText(path, yaml) == 0;
        }
        catch (Exception ex)
        {
            _logger.LogException($"Unable to write '{path}'.", ex);
            return false;
        }
    }

    public bool Apply()
    {
        try
        {
            var result = _processLauncher.RunToCompletionAsSuperUser("netplan", "apply");
            _logger.LogInfo($"netplan apply: exit code {result.ExitCode} {result.StandardError}");
            return result.ExitCode == 0;
        }
        catch (Exception ex)
        {
            _logger.LogException("netplan apply failed.", ex);
            return false;
        }
    }
}
