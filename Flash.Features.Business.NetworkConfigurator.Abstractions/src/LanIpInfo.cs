namespace Flash.Features.Business.NetworkConfigurator.Abstractions;

/// <summary>
/// The static IP settings of a LAN interface.
/// </summary>
public class LanIpInfo
{
    public string IpAddress { get; set; }
    public string SubnetMask { get; set; }
    public string Gateway { get; set; }
}
