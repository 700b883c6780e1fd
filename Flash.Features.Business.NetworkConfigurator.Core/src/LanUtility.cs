/*
 * Runs Linux commands as super user and parses their text. It finds the MAC address of an
 * interface whose name starts with 'e' and that `ip -br -c link show` reports as UP. It lists
 * dotted-quad addresses from `systemd-resolve --status <iface>` and returns raw `dig +short`
 * output for a host name. Every command goes through RunLinuxProcessAsSudo, which logs each call
 * and turns any failure into an empty string, so parsers receive empty text rather than an
 * exception. Names supplied by callers are checked against a character whitelist before they are
 * put into a command line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Talbetra.Flash.Common.Logger;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Features.Business.NetworkConfigurator.Abstractions;
using Flash.Utils.Processes;
using Talbetra.Flash.Common.Linux.Processes;

namespace Flash.Features.Business.NetworkConfigurator.Core;

internal sealed class LanUtility : ILanUtility
{
    private const string COMMAND_DIG = "dig";
    private const string COMMAND_SYSTEMD_RESOLVE_STATUS = "systemd-resolve --status";
    private const string COMMAND_DIG_ARGS = "{0} +short";
    private const string COMMAND_IP = "ip";
    /// <summary>
    /// -c asks ip for coloured output, which is why CommandOutputHelper strips escape codes before
    /// matching.
    /// </summary>
    private const string COMMAND_IP_ARGUMENTS_LINK_SHOW_UP = "-br -c link show";
    private const string ERROR_MESSAGE = "ERROR";

    private const string REGEX_FOR_DNS_IP = "(?<ip>(\\d+\\.\\d+.\\d+\\.\\d+))";
    /// <summary>
    /// Matches brief-format lines such as "eth0 UP 00:1a:2b:3c:4d:5e"; only names beginning with
    /// 'e' and the literal status UP qualify.
    /// </summary>
    private const string REGEX_FOR_IP_LINK_SHOW_UP =
        @"(?<interface>e\w+)\s+(?<status>UP)\s+(?<macaddress>([0-9A-Fa-f]{2}[:-]){5}([0-9A-Fa-f]{2}))";
    /// <summary>
    /// Allows letters, digits, underscore, dot, colon and hyphen only, so no spaces or shell
    /// characters reach a command line; an empty string also matches.
    /// </summary>
    private const string REGEX_FOR_SAFE_ARGUMENT = @"^[\w.:-]*$";
    private readonly string[] _filterForDnsIp = { "ip" };
    private readonly string[] _filterForIpLinkShowUp = { "interface", "status", "macaddress" };

    private readonly ICSWLogger _logger;
    private readonly IProcessLauncher _processLauncher;
    private readonly ISystemInformationProvider _systemInformationProvider;

    public LanUtility(ICSWLogger logger, ISystemInformationProvider systemInformationProvider,
                      IProcessLauncher processLauncher)
    {
        _logger = logger;
        _systemInformationProvider = systemInformationProvider;
        _processLauncher = processLauncher;
    }

    /// <summary>
    /// Get the physical mac address of the current network
    /// interface an instance of platform running in linux is using.
    /// </summary>
    public string GetActiveNetworkMacAddressForLinux()
    {
        // Throws on other systems, while GetIpAddressByServerNameForLinux returns null in the same
        // case.
        if (!_systemInformationProvider.IsLinux)
        {
            throw new InvalidOperationException("GetActiveNetworkMacAddressForLinux required Linux OS");
        }

        string ipLinkOutput = RunLinuxProcessAsSudo(COMMAND_IP, COMMAND_IP_ARGUMENTS_LINK_SHOW_UP);
        Dictionary<string, string> dictionary = CommandOutputHelper.ConvertCommandOutputToDictionary(
            ipLinkOutput,
            REGEX_FOR_IP_LINK_SHOW_UP,
            _filterForIpLinkShowUp);
        // When nothing matched, including when the command failed, the result is the text "ERROR"
        // rather than null, so callers must compare against that value.
        return dictionary.GetValueOrDefault("macaddress", ERROR_MESSAGE);
    }

    /// <summary>
    /// Executes command systemd-resolve --status [interface]
    /// <para>
    /// where [interface] is the name of the current network interface.
    /// </para>
    /// </summary>
    /// <returns>
    /// array of strings containing the DNS server ips returned by DHCP server
    /// to current network interface of OS context.
    /// </returns>
    public string[] GetDnsServersFromDhcp(string interfaceName)
    {
        _systemInformationProvider.ThrowIfNotLinux();
        // A null name passes IsSafeArgument and produces the status command with no interface
        // name.
        if (!IsSafeArgument(interfaceName))
        {
            _logger.LogWarn(@"Invalid network interface name.");
            return Array.Empty<string>();
        }

        // The whole command line goes in the command parameter and the arguments stay empty.
        string output = RunLinuxProcessAsSudo(COMMAND_SYSTEMD_RESOLVE_STATUS + ' ' + interfaceName, string.Empty);
        // If the command failed, the output is empty and the result is an empty array.
        return ExtractDnsIPs(output);
    }

    /// <summary>
    /// Invokes command from utility set (Linux required) named "dig"
    /// <para>
    /// for discover Current DNS ip address by given server name.
    /// </para>
    /// </summary>
    public string GetIpAddressByServerNameForLinux(string serverName)
    {
        if (!_systemInformationProvider.IsLinux)
        {
            _logger.LogWarn(@"Required Linux OS");
            return null;
        }

        if (!IsSafeArgument(serverName))
        {
            _logger.LogWarn(@"Invalid server name.");
            return null;
        }

        // Returns dig's output unparsed: an empty string if the command failed, and null if the OS
        // is not Linux or the name was rejected.
        return RunLinuxProcessAsSudo(COMMAND_DIG, string.Format(CultureInfo.InvariantCulture, COMMAND_DIG_ARGS, serverName));
    }

    private static bool IsSafeArgument(string value)
    {
        // Null is accepted as safe; each caller decides what a null name means.
        return value is null || Regex.IsMatch(value, REGEX_FOR_SAFE_ARGUMENT);
    }

    /// <summary>
    /// Collects every dotted-quad match anywhere in the cleaned text, in order of appearance,
    /// duplicates included.
    /// </summary>
    private string[] ExtractDnsIPs(string text)
    {
        string convertedOutput = CommandOutputHelper.ConvertLinuxTextToWindowsText(text);
        var matchCollection = Regex.Matches(convertedOutput, REGEX_FOR_DNS_IP);
        var parsedValues = new List<string>();
        foreach (Match match in matchCollection)
        {
            foreach (Group group in match.Groups)
            {
                if (_filterForDnsIp.Contains(group.Name))
                {
                    parsedValues.Add(group.Value);
                }
            }
        }

        return parsedValues.ToArray();
    }

    /// <summary>
    /// Runs commands in Linux with given arguments as super user.
    /// </summary>
    private string RunLinuxProcessAsSudo(string command, string arguments)
    {
        try
        {
            _logger.LogInfo($"Executing command: {command} {arguments}");
            // The command's output comes back through the out parameter; any exception from the
            // call is caught below.
            ProcessUtility.RunProcessAsSuperUser(command, arguments, out string output);
            _logger.LogInfo($"Command result: {output}");
            return output;
        }
        catch (Exception ex)
        {
            _logger.LogException(@"Exception while executing command.", ex);
            // An empty string lets every parser fall through to its "nothing found" result.
            return string.Empty;
        }
    }
}
