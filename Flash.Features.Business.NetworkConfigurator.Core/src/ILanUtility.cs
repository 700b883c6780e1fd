namespace Flash.Features.Business.NetworkConfigurator.Core;

public interface ILanUtility
{
    string GetActiveNetworkMacAddressForLinux();

    string[] GetDnsServersFromDhcp(string interfaceName);

    string GetIpAddressByServerNameForLinux(string serverName);
}
