using System.Collections.Generic;

namespace Flash.Features.Business.NetworkConfigurator.Core.Network.Status;

internal interface INetInterfaceStatusProvider
{
    IReadOnlyList<NetInterfaceStatus> GetStatuses();
}
