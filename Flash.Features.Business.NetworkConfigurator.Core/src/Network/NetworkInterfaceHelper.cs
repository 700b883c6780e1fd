/*
 * Formats NetworkInterface objects as multi-line text for logs. NetworkService logs the chosen
 * adapter through the single-adapter overload, and the list overload wraps each adapter in a
 * header and a dashed separator line.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;

namespace Flash.Features.Business.NetworkConfigurator.Core.Network;

/// <summary>
/// Helper class contains functions for extracting information from network interface.
/// </summary>
internal static class NetworkInterfaceHelper
{
    public static string ToString(IEnumerable<NetworkInterface> adapters)
    {
        var sb = new StringBuilder();
        foreach (NetworkInterface adapter in adapters)
        {
            string adapterAsString = ToString(adapter);
            // The embedded "\n" and AppendLine's Environment.NewLine together give mixed line
            // endings on Windows.
            sb.AppendLine($"Network details:\n{adapterAsString}");
            sb.AppendLine(@"--------------------------------");
        }

        return sb.ToString();
    }

    public static string ToString(NetworkInterface adapter)
    {
        // The MAC address uses hyphen-separated hex pairs. The last line uses Append, so the text
        // has no trailing newline and callers add their own.
        return new StringBuilder()
               .AppendLine($"Name: {adapter.Name}")
               .AppendLine($"Description: {adapter.Description}")
               .AppendLine($"Type: {adapter.NetworkInterfaceType}")
               .AppendLine($"Status: {adapter.OperationalStatus}")
               .AppendLine($"Mac: {IpUtils.MacAddressToString(adapter.GetPhysicalAddress(), '-')}")
               .Append($"ID: {adapter.Id}")
               .ToString();
    }
}
