namespace Flash.Features.Business.NetworkConfigurator.Abstractions;

/// <summary>
/// Addresses and state of the instrument's LAN interface.
/// </summary>
public class LanInfo : LanIpInfo
{
    public string Name { get; set; }
    public string MacAddress { get; set; }
    public bool DhcpEnabled { get; set; }
    public bool IsNetworkAvailable { get; set; }
    public bool IsConnectedToNetwork => IsNetworkAvailable;

    public string AddressesToString() =>
        $"Name: {Name}, IP: {IpAddress}, Mask: {SubnetMask}, Gateway: {Gateway}, MAC: {MacAddress}, DHCP: {DhcpEnabled}, Up: {IsNetworkAvailable}";
}
