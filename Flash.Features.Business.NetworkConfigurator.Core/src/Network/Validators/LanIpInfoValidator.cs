/*
 * Validates a LAN address setting: the IP address, gateway and subnet mask must each parse, and
 * once all three do, the gateway is checked against the network built from the IP address and
 * mask. A gateway outside that network, or equal to its network or broadcast address, is rejected,
 * each case with its own message.
 */
#region Include Namespaces

using System.Net;
using Flash.Features.Business.NetworkConfigurator.Abstractions;
using Flash.Utils.Validators;
using FluentValidation;

#endregion

namespace Flash.Features.Business.NetworkConfigurator.Core.Network.Validators;

internal sealed class LanIpInfoValidator : BaseValidator<LanIpInfo>
{
    public LanIpInfoValidator()
    {
        RuleFor(x => x.IpAddress)
            .Must(IpUtils.ValidateIpAddress)
            .WithMessage("Ip address is incorrect");

        RuleFor(x => x.Gateway)
                .Must(IpUtils.ValidateIpAddress)
                .WithMessage("Gateway address is incorrect");

        RuleFor(x => x.SubnetMask)
                .Must(SubnetMask.ValidateSubnetMask)
                .WithMessage("Subnet mask is incorrect");

        // The subnet checks run only when all three fields parse, so IPAddress.Parse and
        // IPNetwork.Parse inside them never see bad input.
        When(NetworkConfigurationIsValid, ValidateAgainstSubnetMask);
    }

    /// <summary>
    /// Repeats the three field checks above, so the subnet rules are registered under the same
    /// conditions.
    /// </summary>
    private static bool NetworkConfigurationIsValid(LanIpInfo info)
    {
        return IpUtils.ValidateIpAddress(info.Gateway)
               && IpUtils.ValidateIpAddress(info.IpAddress)
               && SubnetMask.ValidateSubnetMask(info.SubnetMask);
    }

    private void ValidateAgainstSubnetMask()
    {
        // Both subnet rules target Gateway, so their failures are reported against that property.
        RuleFor(x => x.Gateway)
            .Must((lanInfo, _) =>
            {
                var gatewayIpAddress = IPAddress.Parse(lanInfo.Gateway);

                var ipNetwork = System.Net.IPNetwork2.Parse(lanInfo.IpAddress, lanInfo.SubnetMask);

                return ipNetwork.Contains(gatewayIpAddress);
            })
            .WithMessage("Gateway is outside of network");

        RuleFor(x => x.Gateway)
            .Must((lanInfo, _) =>
            {
                var gatewayIpAddress = IPAddress.Parse(lanInfo.Gateway);

                var ipNetwork = System.Net.IPNetwork2.Parse(lanInfo.IpAddress, lanInfo.SubnetMask);

                var addressEqualsBroadcast = object.Equals(gatewayIpAddress, ipNetwork.Broadcast);

                var addressEqualsNetwork = object.Equals(gatewayIpAddress, ipNetwork.Network);

                return !addressEqualsBroadcast && !addressEqualsNetwork;
            })
            .WithMessage("Gateway address cannot be assigned neither to network address nor to broadcast address");
    }
}
