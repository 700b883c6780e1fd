/*
 * Brings an interface up or down by running `ip link set dev <name> up|down` as super user. Names
 * with characters outside the whitelist are skipped with no error, log or exception, and the
 * process result is not checked.
 */
using System.Text.RegularExpressions;
using Talbetra.Flash.Common.Linux.Processes;

namespace Flash.Features.Business.NetworkConfigurator.Core.Network;

/// <summary>
/// Manipulate network interfaces with "ip" utility of Linux.
/// </summary>
internal sealed class NetworkInterfaceStateController : INetworkInterfaceStateController
{
    private readonly IProcessLauncher _processLauncher;

    public NetworkInterfaceStateController(IProcessLauncher processLauncher)
    {
        _processLauncher = processLauncher;
    }

    public void Enable(string interfaceName)
    {
        if (!IsSafeInterfaceName(interfaceName))
            return;

        string args = BuildArgs(interfaceName, up: true);
        _processLauncher.RunToCompletionAsSuperUser("ip", args);
    }

    public void Disable(string interfaceName)
    {
        if (!IsSafeInterfaceName(interfaceName))
            return;

        string args = BuildArgs(interfaceName, up: false);
        _processLauncher.RunToCompletionAsSuperUser("ip", args);
    }

    private static bool IsSafeInterfaceName(string interfaceName)
    {
        // Same whitelist as LanUtility: a null or empty name passes, while spaces and shell
        // characters fail.
        return interfaceName is null || Regex.IsMatch(interfaceName, @"^[\w.:-]*$");
    }

    private static string BuildArgs(string interfaceName, bool up)
    {
        string upArg = up ? "up" : "down";
        // For example "eth0" with up false gives "link set dev eth0 down".
        return $"link set dev {interfaceName} {upArg}";
    }
}
