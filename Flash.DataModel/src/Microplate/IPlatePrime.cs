using System.Collections.Generic;

namespace Flash.DataModel.Microplate;

/// <summary>
/// What priming and rolling need to know of a plate type.
/// </summary>
public interface IPlatePrime
{
    float CycledVolumePerWell { get; }
    float PlateHeight { get; }
    int PartitionColsPerWell { get; }
    int PartitionCount { get; }
    int PartitionRowsPerWell { get; }
    List<VelocityProfile> VelocityProfiles { get; }
    Roller Roller { get; }
}
