using System.Collections.Generic;

namespace Flash.Features.Business.NetworkConfigurator.Core.Netplan.Models;

internal sealed class NetworkModel
{
    public int Version { get; set; } = 2;
    public string Renderer { get; set; } = "networkd";
    public Dictionary<string, EthernetModel> Ethernets { get; set; }
}
