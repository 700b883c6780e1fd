using System.Threading.Tasks;
using Flash.Common.Coordinate;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Microplate;
using Flash.DataModel.Service;

namespace Flash.Features.Business.Maintenance.Servicing.Abstractions;

/// <summary>
/// Service actions on single modules; each clears the faults of the modules it uses and homes them first.
/// </summary>
public interface IServiceOperator
{
    ServiceResponseCode RunSequence(string moduleName, string sequenceName);

    ServiceResponseCode ChangeFilters(string ledFilter, string cameraFilter);

    ServiceResponseCode EjectRetractDrawer(string moduleName);

    ServiceResponseCode HomeDrawer(string moduleName);

    ServiceResponseCode ClampModule(string moduleName);

    ServiceResponseCode UnClampModule(string moduleName);

    ServiceResponseCode MoveHand(Coordinates position, bool sequentialAxisMove);

    string[] ScanBarcodes();

    ServiceResponseCode ScanAll();

    ServiceResponseCode MovePlateToPrimer(string barcode);

    Task<ServiceResponseCode> MovePlateToCyclerAsync(string barcode, string moduleName);

    ServiceResponseCode MovePlateToImager(string barcode);

    ServiceResponseCode ReturnPlateFromImager(string barcode);

    ServiceResponseCode SingleCapture(ImagerSingleCaptureData imagerSingleCaptureData);

    Position3D MoveHand(MicroplatePos microplatePos);
}
