using System.Net.NetworkInformation;

namespace Flash.Features.Business.NetworkConfigurator.Core.Network;

public interface IPrimaryNetworkInterfaceResolver
{
    /// <returns>The interface the instrument's LAN uses, or null when none is connected.</returns>
    NetworkInterface? GetPrimaryNetworkInterface();
}
