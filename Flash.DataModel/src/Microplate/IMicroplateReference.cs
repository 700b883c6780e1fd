using System.Collections.Generic;
using System.Drawing;
using Flash.Common.Coordinate;

namespace Flash.DataModel.Microplate;

/// <summary>
/// Geometry of a plate type (labware).
/// </summary>
public interface IMicroplateReference
{
    string Name { get; }
    string PlateType { get; }
    string BarcodePattern { get; }
    RowColDefintion RowDefinition { get; }
    RowColDefintion ColDefinition { get; }
    ImagingDirection ImagingDirection { get; }
    List<VelocityProfile> VelocityProfiles { get; }
    Roller Roller { get; }

    int CountImagingTargets();
    int GetWellNumber(MicroplatePos microplatePos);
    string GetSectionAlphabet(MicroplatePos microplatePos);
    string GetCalibrationPointCoordinateWellName(WellCorner corner);
    Point GetImagingSectorCoordinates(MicroplatePos microplatePos);
    Position3D GetWellPositionAtPlate(WellCorner corner);
    Position3D GetWellPositionAtPlate(MicroplatePos microplatePos);
    void MapWellCornerToIndex(WellCorner corner, out int rowPart, out int colPart);
}
