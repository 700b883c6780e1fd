using Flash.Features.Business.NetworkConfigurator.Abstractions;

namespace Flash.Features.Business.NetworkConfigurator.Core.Notifiers;

public interface INetworkConnectionNotifier
{
    void NotifyNetworkConnectionStatus(LanInfo lanInfo);
}
