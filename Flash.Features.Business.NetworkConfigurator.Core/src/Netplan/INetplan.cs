namespace Flash.Features.Business.NetworkConfigurator.Core.Netplan;

internal interface INetplan
{
    /// <summary>Saves the netplan configuration file.</summary>
    bool SetConfiguration(string yaml);

    /// <summary>Runs netplan apply.</summary>
    bool Apply();
}
