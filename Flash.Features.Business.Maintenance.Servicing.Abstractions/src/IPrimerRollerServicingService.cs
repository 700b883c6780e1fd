using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.Servicing.Abstractions;

/// <summary>
/// Servicing of the primer roller: store a plate in it, run the priming and filling on it, return it.
/// </summary>
public interface IPrimerRollerServicingService
{
    ServiceResponseCode MovePlateToPrimer(string barcode);

    ServiceResponseCode PrimeFilling(string uuid);

    ServiceResponseCode ReturnPlateFromPrimer(string barcode);
}
