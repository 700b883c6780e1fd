/*
 * Static helpers: a strict dotted-quad IPv4 text check, which SubnetMask builds on, and a
 * formatter that writes a hardware address as uppercase hex pairs joined by a chosen separator.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Flash.Features.Business.NetworkConfigurator.Core;

/// <summary>
/// Class with functions to validate Ip address, convert Mac address to string, etc.
/// </summary>
internal static class IpUtils
{
    /// <summary>
    /// Validates Valid IPv4 address
    /// </summary>
    public static bool ValidateIpAddress(string ipAddress)
    {
        if (ipAddress is null)
            return false;

        if (ipAddress.Length < 7)
            return false;

        if (ipAddress.Length > 15)
            return false;

        if (!ipAddress.All(x => (x >= '0' && x <= '9') || x == '.'))
            return false;

        string[] octets = ipAddress.Split('.');
        if (octets.Length != 4)
            return false;

        // byte.TryParse rejects values above 255 and the empty octets produced by text like
        // "1..2.3".
        if (!octets.All(x => byte.TryParse(x, out _)))
            return false;

        // Rejects leading zeros such as "01" while a lone "0" passes. It must run after the
        // TryParse check, which already removed empty octets; otherwise x[0] would throw.
        if (octets.Any(x => x[0] == '0' && x.Length > 1))
            return false;

        return true;
    }

    /// <summary>
    /// Converts mac address to string.
    /// </summary>
    public static string MacAddressToString(PhysicalAddress address, char separator)
    {
        // For example six bytes with '-' give "00-1A-2B-3C-4D-5E"; an empty address gives an empty
        // string.
        return string.Join(separator, address.GetAddressBytes().Select(x => x.ToString("X2")));
    }
}
