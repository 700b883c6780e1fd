/*
 * Picks the network interface treated as primary, logging every adapter first and then branching
 * on the operating system reported by the system information provider. On Windows the choice comes
 * only from .NET interface data. On Linux, Ethernet adapters are matched by Id to carrier and
 * operational-state records from the status provider. If no matched adapter is up with its cable
 * connected, down adapters with no carrier value are enabled through the state controller. After a
 * pause, both sources are read again before choosing.
 */
using System.Net.NetworkInformation;
using Talbetra.Flash.Common.Logger;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Features.Business.NetworkConfigurator.Core.Network.Status;

namespace Flash.Features.Business.NetworkConfigurator.Core.Network;

internal sealed class PrimaryNetworkInterfaceResolver(
    ICSWLogger logger,
    ISystemInformationProvider systemInformationProvider,
    INetInterfaceStatusProvider netInterfaceStatusProvider,
    INetworkInterfaceStateController networkInterfaceStateController) : IPrimaryNetworkInterfaceResolver
{
    private readonly ICSWLogger                     _logger = logger;
    private readonly ISystemInformationProvider     _systemInformationProvider = systemInformationProvider;
    private readonly INetInterfaceStatusProvider    _netInterfaceStatusProvider = netInterfaceStatusProvider;
    private readonly INetworkInterfaceStateController _networkInterfaceStateController = networkInterfaceStateController;

    public NetworkInterface? GetPrimaryNetworkInterface()
    {
        LogNetworkAdaptersDetails();

        // Both branches return null when no interface qualifies, so callers must handle a missing
        // primary interface.
        return _systemInformationProvider.IsWindows 
            ? GetPrimaryNetworkInterfaceWin() 
            : GetPrimaryNetworkInterfaceLin();
    }

    private void LogNetworkAdaptersDetails()
    {
        var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

        var networkInterfacesStr = NetworkInterfaceHelper.ToString(networkInterfaces);
        
        _logger.LogInfo("\n===== all network adapters =====\n" + networkInterfacesStr);
    }

    /// <summary>
    /// Among Ethernet and Wi-Fi interfaces that are up, picks the one with the most bytes received;
    /// MaxBy yields null when none match.
    /// </summary>
    private static NetworkInterface? GetPrimaryNetworkInterfaceWin()
    {
        var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
        
        return networkInterfaces
            .Where(x => 
                x.OperationalStatus == OperationalStatus.Up &&
                (x.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                x.NetworkInterfaceType == NetworkInterfaceType.Wireless80211))
            .MaxBy(x => x.GetIPStatistics().BytesReceived);
    }

    private NetworkInterface? GetPrimaryNetworkInterfaceLin()
    {
        var ethernetAdapters = GetEthernetAdaptersLin();

        var ethernetAdaptersNames = ethernetAdapters
            .Select(x => x.Id)
            .ToList();
        
        _logger.LogInfo("Available ethernet adapters: " + string.Join(", ", ethernetAdaptersNames));

        // Only status records whose InterfaceName equals an Ethernet adapter Id are kept, so
        // statuses for filtered-out interfaces never take part.
        var interfaceStatuses = GetInterfaceStatuses()
            .Where(x => ethernetAdaptersNames.Contains(x.InterfaceName))
            .ToList();

        // Enabling changes interface states, so both lists are read again after a true result;
        // otherwise the choice would use states from before the change.
        var adaptersFixed = EnableInterfacesIfRequired(interfaceStatuses);

        if (adaptersFixed)
        {
            _logger.LogInfo("Refreshing network interfaces statuses because some network interfaces had to be enabled.");
            
            ethernetAdapters = GetEthernetAdaptersLin();
        
            ethernetAdaptersNames = ethernetAdapters
                .Select(x => x.Id)
                .ToList();
        
            _logger.LogInfo("Available ethernet adapters: " + string.Join(", ", ethernetAdaptersNames));

            interfaceStatuses = GetInterfaceStatuses()
                .Where(x => ethernetAdaptersNames.Contains(x.InterfaceName))
                .ToList();
        }
        
        // Keeps adapters with a matching interface and a connected cable, then orders those that
        // are up first and down second. The sort is stable, so ties keep the provider's order.
        // Example: eth0 down and eth1 up, both plugged in, gives eth1.
        var destinationAdapters = interfaceStatuses
            .Select(netStatus => (NetStatus: netStatus, NetInterface: ethernetAdapters.FirstOrDefault(x => x.Id == netStatus.InterfaceName)))
            .Where(x => x.NetInterface != null)
            .Where(x => x.NetStatus.IsCableConnected)
            .OrderByDescending(x => x.NetStatus.IsUp)
            .ThenByDescending(x => x.NetStatus.IsDown)
            .ToList();

        if (destinationAdapters.Any())
        {
            var interfaceResult = destinationAdapters.First().NetInterface;

            return interfaceResult;
        }

        _logger.LogWarn("Unable to obtain primary network adapter. Make sure the ethernet cable is connected.");

        return null;
    }

    private static IReadOnlyList<NetworkInterface> GetEthernetAdaptersLin()
    {
        // Interfaces in any operational status other than Up or Down are dropped, as are those
        // whose Id starts with "dummy".
        var list = NetworkInterface.GetAllNetworkInterfaces()
            .Where(x => x.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
            .Where(x => x.OperationalStatus is OperationalStatus.Up or OperationalStatus.Down)
            .Where(x => !x.Id.StartsWith("dummy"))
            .ToList();

        return list;
    }

    /// <summary>
    /// A provider failure is logged and turned into an empty list. With no statuses, no adapter
    /// qualifies and the Linux path warns and returns null.
    /// </summary>
    private IReadOnlyList<NetInterfaceStatus> GetInterfaceStatuses()
    {
        _logger.LogInfo("Getting carrier status for network adapters...");

        try
        {
            var statuses = _netInterfaceStatusProvider.GetStatuses();

            var str = string.Join(Environment.NewLine, statuses.Select(x => x.ToString()));
            
            _logger.LogInfo("Parsed network statuses:\n" + str);

            return statuses;
        }
        catch (Exception ex)
        {
            _logger
                .LogException(
                    "Unable to obtain carrier status for network adapters.",
                    ex);
            
            return Array.Empty<NetInterfaceStatus>();
        }
    }

    /// <summary>
    /// Returns false without acting when any interface is already up with its cable connected.
    /// Otherwise it enables down interfaces with a null or empty Carrier, and returns true only if
    /// there was at least one.
    /// </summary>
    private bool EnableInterfacesIfRequired(IEnumerable<NetInterfaceStatus> statuses)
    {
        if (statuses.Any(x => x.IsUp && x.IsCableConnected))
        {
            return false;
        }
        
        var interfaces = statuses.Where(x => string.IsNullOrEmpty(x.Carrier) && x.IsDown)
            .Select(x => x.InterfaceName);

        if (interfaces.Any())
        {
            BringInterfacesUp(interfaces);
        }

        return interfaces.Any();
    }

    private void BringInterfacesUp(IEnumerable<string> interfaces)
    {
        _logger.LogInfo("Some network interfaces are not enabled: " + string.Join(", ", interfaces));
            
        foreach (var @interface in interfaces)
        {
            _logger.LogInfo($"Seems like {@interface} is down. Trying to bring it up.");
            
            _networkInterfaceStateController.Enable(@interface);
        }

        // Waits two seconds after the enable requests so that the caller's fresh reads can see the
        // new states.
        Thread.Sleep(2 * 1000);
    }
}
