using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Flash.Features.Business.NetworkConfigurator.Core.Network.Status;

/// <summary>
/// Reads each interface's carrier, carrier changes and operational state from the kernel's
/// /sys/class/net/&lt;interface&gt;/ files (read only). A file that cannot be read (e.g. the carrier of a
/// link that is down) gives an empty value.
/// </summary>
internal sealed class NetInterfaceStatusProvider : INetInterfaceStatusProvider
{
    private const string SYS_CLASS_NET = "/sys/class/net";

    public IReadOnlyList<NetInterfaceStatus> GetStatuses()
    {
        return Directory.GetDirectories(SYS_CLASS_NET)
            .Select(dir => new NetInterfaceStatus(
                Path.GetFileName(dir),
                ReadValue(dir, "carrier"),
                ReadValue(dir, "carrier_changes"),
                ReadValue(dir, "operstate")))
            .ToList();
    }

    private static string ReadValue(string interfaceDirectory, string file)
    {
        try
        {
            return File.ReadAllText(Path.Combine(interfaceDirectory, file)).Trim();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
