using System.Threading.Tasks;
using Flash.Common.ServiceResponse;

namespace Flash.Features.Business.Maintenance.Servicing.Abstractions;

/// <summary>
/// Servicing of a thermocycler: move a plate in, heat it, return the plate.
/// </summary>
public interface IThermocyclerServicingService
{
    Task<ServiceResponseCode> MovePlateToCyclerAsync(string barcode, string moduleName);

    Task<ServiceResponseCode> ReturnPlateFromCyclerAsync(string moduleName);

    string GetSelectedModuleName(string moduleName);

    string GetSelectedPlateBarcode(string moduleName);

    ServiceResponseCode Heat(string moduleName, float targetTemperature, float rampingSpeed, int duration);

    ServiceResponseCode CancelHeat(string moduleName);

    bool IsHeating(string moduleName);
}
