namespace Flash.Features.Business.NetworkConfigurator.Core.Network;

public interface INetworkInterfaceStateController
{
    void Enable(string interfaceName);

    void Disable(string interfaceName);
}
