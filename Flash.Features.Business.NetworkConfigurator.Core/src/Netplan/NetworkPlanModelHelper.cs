using System.Collections.Generic;
using System.Linq;
using System.Net;
using Flash.Features.Business.NetworkConfigurator.Core.Netplan.Models;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace Flash.Features.Business.NetworkConfigurator.Core.Netplan;

internal static class NetworkPlanModelHelper
{
    private static readonly ISerializer Serializer = new SerializerBuilder()
        .WithNamingConvention(LowerCaseNamingConvention.Instance)
        .ConfigureDefaultValuesHandling(DefaultValuesHandling.OmitNull)
        .Build();

    public static NetworkPlanModel CreateForDhcp(string interfaceName) =>
        Create(interfaceName, new EthernetModel { Dhcp4 = true });

    public static NetworkPlanModel CreateForStaticIp(string interfaceName, IPAddress ipAddress, IPAddress gatewayIp,
        SubnetMask subnetMask, IEnumerable<IPAddress> dnsServersIp)
    {
        return Create(interfaceName, new EthernetModel
        {
            Dhcp4 = false,
            Addresses = new[] { $"{ipAddress}/{subnetMask.Cidr}" },
            Routes = new[] { new RouteModel { To = "default", Via = gatewayIp.ToString() } },
            Nameservers = new NameserversModel { Addresses = dnsServersIp.Select(x => x.ToString()).ToArray() }
        });
    }

    public static string SerializeToYaml(NetworkPlanModel model) => Serializer.Serialize(model);

    private static NetworkPlanModel Create(string interfaceName, EthernetModel ethernet) => new()
    {
        Network = new NetworkModel { Ethernets = new Dictionary<string, EthernetModel> { [interfaceName] = ethernet } }
    };
}
