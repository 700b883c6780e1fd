using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.NetworkConfigurator.Abstractions;

public interface INetworkService
{
    /// <summary>The cached settings of the primary LAN interface; null until found.</summary>
    LanInfo GetLanInfo();

    /// <summary>Starts following network changes and reads the primary interface once.</summary>
    void EnableOnce();

    /// <summary>Writes the LAN settings through netplan and applies them.</summary>
    ServiceResponseCode SetLanConfig(LanInfo lanInfo);
}
