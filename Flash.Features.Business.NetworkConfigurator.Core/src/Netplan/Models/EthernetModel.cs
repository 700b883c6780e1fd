namespace Flash.Features.Business.NetworkConfigurator.Core.Netplan.Models;

internal sealed class EthernetModel
{
    public bool Dhcp4 { get; set; }
    public string[] Addresses { get; set; }
    public RouteModel[] Routes { get; set; }
    public NameserversModel Nameservers { get; set; }
}
