// ReSharper disable CommentTypo
// ReSharper disable StringLiteralTypo

namespace Flash.Features.Business.NetworkConfigurator.Core.Network.Status;

/// <summary>
/// example:
/// eth0              UP             
/// eth1              DOWN
///  
/// UP    - cable is plugged in.
/// DOWN  - cable is removed.
///  
/// Carrier - 0: Cable is unplugged.
///           1: Cable is plugged.
///  
/// Carrier_changes - increments by one every time the cable is plugged (1 ->
/// 2 -> 3...) or unplugged (2 -> 3 -> 4...).
/// As such, Carrier_changes should be ignored if Carrier is not 1.
///  
/// </summary>
/// <seealso href="https://01.org/linuxgraphics/gfx-docs/drm/networking/operstates.html"/>
internal sealed class NetInterfaceStatus(
    string interfaceName,
    string carrier,
    string carrierChanges,
    string operationalState)
{
    /// <summary>
    /// Every field is required to be non-null, but an empty string is allowed. An empty Carrier is
    /// what the resolver reads as an adapter that has not been enabled.
    /// </summary>
    public string InterfaceName { get; } = interfaceName ?? throw new ArgumentNullException(nameof(interfaceName));
    public string Carrier { get; } = carrier ?? throw new ArgumentNullException(nameof(carrier));
    public string CarrierChanges { get; } = carrierChanges ?? throw new ArgumentNullException(nameof(carrierChanges));
    public string OperationalState { get; } = operationalState ?? throw new ArgumentNullException(nameof(operationalState));

    /// <summary>
    /// Only the exact string "1" counts as connected. "0", an empty value or any other text counts
    /// as removed.
    /// </summary>
    public bool IsCableConnected => Carrier == "1";
    /// <summary>
    /// Text that is empty or not a number gives 0 here, not an exception.
    /// </summary>
    public int CableConnectDisconnectCount => int.TryParse(CarrierChanges, out var val) ? val : 0;
    /// <summary>
    /// These are exact lowercase matches. A state such as "unknown" or "dormant" is neither up nor
    /// down.
    /// </summary>
    public bool IsUp => OperationalState == "up";
    public bool IsDown => OperationalState == "down";

    public override string ToString()
    {
        var cableConnected = IsCableConnected ? "plugged in" : "removed";
        
        return $"Cable: {cableConnected}, Op.State: '{OperationalState}' :: '{InterfaceName}'";
    }
}
