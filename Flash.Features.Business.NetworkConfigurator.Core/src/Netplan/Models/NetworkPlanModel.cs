namespace Flash.Features.Business.NetworkConfigurator.Core.Netplan.Models;

/// <summary>Root of a netplan YAML file.</summary>
internal sealed class NetworkPlanModel
{
    public NetworkModel Network { get; set; }
}
