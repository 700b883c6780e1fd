/*
 * Keeps a cached LanInfo snapshot of the primary network interface and writes new LAN settings
 * through netplan. EnableOnce subscribes to NetworkChange availability and address events and runs
 * a first reload. Each reload resolves the primary interface, converts it to LanInfo, stores it
 * and pushes the connection status to the notifier. SetLanConfig takes the interface name from
 * that cache, so it fails until a reload has found an interface. It then builds a DHCP or static
 * netplan model, serializes it to YAML, saves it and applies it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Talbetra.Flash.Common.Logger;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.Features.Business.NetworkConfigurator.Abstractions;
using Flash.Features.Business.NetworkConfigurator.Core.Netplan;
using Flash.Features.Business.NetworkConfigurator.Core.Netplan.Models;
using Flash.Features.Business.NetworkConfigurator.Core.Network;
using Flash.Features.Business.NetworkConfigurator.Core.Notifiers;
using FluentValidation;
using Talbetra.Flash.Common.Linux.Processes;

namespace Flash.Features.Business.NetworkConfigurator.Core;

internal sealed class NetworkService : INetworkService, IDisposable
{
    /// <summary>
    /// Serializes reloads and SetLanConfig so a cache refresh and a configuration write never
    /// interleave.
    /// </summary>
    private readonly object _syncReadWriteNetworkInterface = new();
    /// <summary>
    /// Guards only the cached reference and is held briefly, so GetLanInfo does not wait for a slow
    /// reload that holds the other lock.
    /// </summary>
    private readonly object _syncRwCachedLanInfo = new();

    private readonly ICSWLogger _logger;
    private readonly INetworkConnectionNotifier _notifier;
    private readonly INetplan _netplan;
    private readonly IProcessLauncher _processLauncher;
    private readonly IPrimaryNetworkInterfaceResolver _primaryNetworkInterfaceResolver;
    private readonly ISystemInformationProvider _systemInformationProvider;
    private readonly ILanUtility _lanUtility;
    private readonly IValidator<LanIpInfo> _lanInfoValidator;
    /// <summary>
    /// Null before the first reload, and again whenever no primary interface or no IP properties
    /// were found.
    /// </summary>
    private LanInfo _cachedLanInfo;
    /// <summary>
    /// Only stops a second subscription. Dispose does not reset it, so a disposed instance still
    /// refuses EnableOnce.
    /// </summary>
    private bool _isEnabled;

    public NetworkService(INetplan netplan, ICSWLogger logger, ILanUtility lanUtility,
                          IProcessLauncher processLauncher, INetworkConnectionNotifier notifier,
                          ISystemInformationProvider systemInformationProvider,
                          IPrimaryNetworkInterfaceResolver primaryNetworkInterfaceResolver,
                          IValidator<LanIpInfo> lanInfoValidator)
    {
        _logger = logger;
        _netplan = netplan;
        _notifier = notifier;
        _lanUtility = lanUtility;
        _processLauncher = processLauncher;
        _systemInformationProvider = systemInformationProvider;
        _primaryNetworkInterfaceResolver = primaryNetworkInterfaceResolver;
        _lanInfoValidator = lanInfoValidator;
    }

    /// <summary>
    /// Retrieves cached value of network configuration.
    /// </summary>
    public LanInfo GetLanInfo()
    {
        lock (_syncRwCachedLanInfo)
        {
            return _cachedLanInfo;
        }
    }

    /// <summary>
    /// Enables network configuration service.
    /// </summary>
    public void EnableOnce()
    {
        if (_isEnabled)
            throw new InvalidOperationException(@"Already enabled.");

        _isEnabled = true;
        NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
        NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
        // The first reload runs on the caller's thread, so the cache is filled before EnableOnce
        // returns unless the reload failed.
        ReloadLanInfo("Invalidating LAN info");
    }

    public void Dispose()
    {
        // The NetworkChange events are static and would otherwise keep this instance alive;
        // removing a handler that was never added does nothing.
        NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
        NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
    }

    public ServiceResponseCode SetLanConfig(LanInfo lanInfo)
    {
        if (lanInfo is null)
            throw new ArgumentNullException(nameof(lanInfo));

        _systemInformationProvider.ThrowIfNotLinux();

        lock (_syncReadWriteNetworkInterface)
        {
            // GetLanInfo takes the cache lock inside the interface lock. ReloadLanInfo does the
            // same through SetLanInfo, so the two locks are always taken in the same order.
            string ifaceName = GetLanInfo()?.Name;
            if (ifaceName is null)
            {
                _logger.LogError(@"Primary network interface not selected. Cannot apply new LAN configuration.");
                return ServiceResponseCode.NetworkConfigurationError;
            }

            NetworkPlanModel model;
            if (lanInfo.DhcpEnabled)
            {
                // The IP, gateway and mask fields of the request are ignored and not validated
                // when DHCP is chosen.
                model = NetworkPlanModelHelper.CreateForDhcp(ifaceName);
            }
            else
            {
                // Throws ArgumentException on invalid input, before any command runs.
                ValidateLanIpInfo(lanInfo);

                _logger.LogInfo("Getting DNS servers form DHCP...");
                // DNS servers come from what DHCP currently reports for the interface, not from
                // the request; an empty array gives a model with no DNS servers.
                string[] dhcpDnsServersStrings = _lanUtility.GetDnsServersFromDhcp(ifaceName);
                // Select is lazy, so each string is parsed only when CreateForStaticIp enumerates
                // the sequence.
                var dhcpDnsServers = dhcpDnsServersStrings.Select(IPAddress.Parse);

                model = NetworkPlanModelHelper.CreateForStaticIp(
                    interfaceName: ifaceName,
                    ipAddress: IPAddress.Parse(lanInfo.IpAddress),
                    gatewayIp: IPAddress.Parse(lanInfo.Gateway),
                    subnetMask: SubnetMask.TryParseExact(lanInfo.SubnetMask),
                    dnsServersIp: dhcpDnsServers);
            }

            // The cache is not changed here; it changes only through ReloadLanInfo.
            return UpdateNetworkConfiguration(model);
        }
    }

    private void SetLanInfo(LanInfo lanInfo)
    {
        lock (_syncRwCachedLanInfo)
        {
            _cachedLanInfo = lanInfo;
        }
    }

    private void ValidateLanIpInfo(LanIpInfo info)
    {
        var result = _lanInfoValidator.Validate(info);
        if (result.IsValid)
            return;

        // All validation messages go to the log; the caller sees only the generic exception text.
        string message = string.Join(", ", result.Errors.Select(x => x.ErrorMessage));
        _logger.LogError("validation failed: " + message);
        throw new ArgumentException("Incorrect request");
    }

    private ServiceResponseCode UpdateNetworkConfiguration(NetworkPlanModel model)
    {
        _logger.LogInfo(@"Updating network configuration...");

        string? yaml = NetworkPlanModelHelper.SerializeToYaml(model);
        // A failed save returns before Apply, so the running configuration is left as it was.
        bool success = _netplan.SetConfiguration(yaml);
        if (!success)
            return ServiceResponseCode.NetworkConfigurationSaveError;

        return _netplan.Apply() ? ServiceResponseCode.Success : ServiceResponseCode.NetworkConfigurationError;
    }

    /// <summary>
    /// Address and availability events can fire on other threads while SetLanConfig runs, which is
    /// why ReloadLanInfo takes the same lock.
    /// </summary>
    private void OnNetworkAddressChanged(object sender, EventArgs e)
    {
        ReloadLanInfo("Network address changed.");
    }

    private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
    {
        ReloadLanInfo("Network availability changed, is available: " + e.IsAvailable);
    }

    private void ReloadLanInfo(string infoMessage)
    {
        lock (_syncReadWriteNetworkInterface)
        {
            _logger.LogInfo(infoMessage);
            _logger.LogInfo(@"Getting active network adapter...");

            try
            {
                NetworkInterface networkInterface = _primaryNetworkInterfaceResolver.GetPrimaryNetworkInterface();
                // Clears the cache and sends a status, which the notifier reports as not available
                // for a null LanInfo.
                if (networkInterface is null)
                {
                    _logger.LogWarn(@"Unable to obtain active network adapter.");
                    SetLanInfo(null);
                    _notifier.NotifyNetworkConnectionStatus(_cachedLanInfo);
                    return;
                }

                LanInfo lanInfo = ConvertNetInterfaceToLanInfo(networkInterface);
                // ConvertNetInterfaceToLanInfo returns null when the interface has no IP
                // properties; that null is still cached and reported.
                if (lanInfo is not null)
                {
                    _logger.LogInfo("LanInfo constructed from NetworkInterface:" +
                                    Environment.NewLine +
                                    lanInfo.AddressesToString());
                }

                SetLanInfo(lanInfo);
                _notifier.NotifyNetworkConnectionStatus(_cachedLanInfo);
            }
            catch (Exception ex)
            {
                _logger.LogException(@"Unable to determine LAN configuration.", ex);
            }
        }
    }

    private LanInfo ConvertNetInterfaceToLanInfo(NetworkInterface networkInterface)
    {
        string networkInterfaceAsString = NetworkInterfaceHelper.ToString(networkInterface);
        _logger.LogInfo("Chosen network interface:" +
                        Environment.NewLine +
                        networkInterfaceAsString);
        IPInterfaceProperties ipProperties = networkInterface.GetIPProperties();
        if (ipProperties is null)
        {
            _logger.LogWarn(@"GetIPProperties() returned null");
            return null;
        }

        string macAddress = IpUtils.MacAddressToString(networkInterface.GetPhysicalAddress(), '-');
        // Takes the first IPv4 unicast address, or an empty string if there is none.
        string ipAddress = ipProperties.UnicastAddresses
                                       .Where(x => x.Address.AddressFamily == AddressFamily.InterNetwork)
                                       .Select(x => x.Address.ToString())
                                       .DefaultIfEmpty(string.Empty)
                                       .First();
        // Uses the same filter and order as the address query, so the mask belongs to the chosen
        // address.
        string subnetMask = ipProperties.UnicastAddresses
                                        .Where(x => x.Address.AddressFamily == AddressFamily.InterNetwork)
                                        .Select(x => x.IPv4Mask.ToString())
                                        .DefaultIfEmpty(string.Empty)
                                        .First();
        // Gateway addresses are not filtered by family, so the first gateway may be IPv6; no
        // gateway gives an empty string.
        string gateway = ipProperties.GatewayAddresses
                                     .Select(x => x.Address.ToString())
                                     .DefaultIfEmpty(string.Empty)
                                     .FirstOrDefault(string.Empty);
        bool dhcpEnabled = GetDhcpStatus(ipProperties, networkInterface.Id);

        var lanInfo = new LanInfo
        {
            Name = networkInterface.Id,
            Gateway = gateway,
            DhcpEnabled = dhcpEnabled,
            IpAddress = ipAddress,
            MacAddress = macAddress,
            SubnetMask = subnetMask,
            IsNetworkAvailable = networkInterface.OperationalStatus == OperationalStatus.Up
        };

        return lanInfo;
    }

    private bool GetDhcpStatus(IPInterfaceProperties ipProperties, string interfaceId)
    {
        // On Linux the DHCP state is read from the default route; on other systems from the IPv4
        // interface properties.
        return _systemInformationProvider.IsLinux ? IsDhcpEnabled(interfaceId) : ipProperties.GetIPv4Properties().IsDhcpEnabled;
    }

    private bool IsDhcpEnabled(string interfaceId)
    {
        string arg = "ip route show default";
        ProcessResult result = _processLauncher.RunToCompletionUsingBash(arg);

        var filter = new[]
        {
            "broadcast", "interface", "protocol", "ip"
        };

        var groups = CommandOutputHelper.ConvertCommandOutputToDictionary(result.StandardOutput,
                                                                          @"default\svia\s(?<broadcast>.+)\sdev(?<interface>.+)\sproto(?<protocol>.+)\ssrc(?<ip>.+)\smetric\s",
                                                                          filter);
        bool isDhcp = groups.GetValueOrDefault("protocol")?.Contains("dhcp") ?? false;
        // This is a substring test: the trimmed dev value must contain the interface Id.
        bool isThisInterface = groups.GetValueOrDefault("interface")?.Contains(interfaceId) ?? false;
        return isDhcp && isThisInterface;
    }
}
