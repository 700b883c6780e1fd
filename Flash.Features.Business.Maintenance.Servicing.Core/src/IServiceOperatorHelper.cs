using System.Collections.Generic;
using Flash.Common.Coordinate;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;

namespace Flash.Features.Business.Maintenance.Servicing.Core;

/// <summary>
/// The module work behind the service actions: sequences, drawers, hand moves, barcode scans.
/// </summary>
public interface IServiceOperatorHelper
{
    ServiceResponseCode RunSequenceHandler(IModule module, string sequenceName);

    ServiceResponseCode EjectRetractDrawerHandler(string moduleName);

    ServiceResponseCode HomeDrawerHandler(string moduleName);

    ServiceResponseCode MoveHandHandler(Coordinates position, bool sequentialAxisMove);

    string[] ScanBarcodeHandler();

    ServiceResponseCode ScanAll(out IReadOnlyDictionary<string, IReadOnlyList<ScanBarcodeResult>> scannedBarcodes);
}
