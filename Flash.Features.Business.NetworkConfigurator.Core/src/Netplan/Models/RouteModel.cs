namespace Flash.Features.Business.NetworkConfigurator.Core.Netplan.Models;

internal sealed class RouteModel
{
    public string To { get; set; }
    public string Via { get; set; }
}
