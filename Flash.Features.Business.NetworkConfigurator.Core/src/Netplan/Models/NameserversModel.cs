namespace Flash.Features.Business.NetworkConfigurator.Core.Netplan.Models;

internal sealed class NameserversModel
{
    public string[] Addresses { get; set; }
}
