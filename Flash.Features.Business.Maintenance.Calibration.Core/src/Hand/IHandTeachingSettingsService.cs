using Flash.DataModel.MechanicalTeaching;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Hand;

/// <summary>
/// The hand teaching settings of every module.
/// </summary>
public interface IHandTeachingSettingsService
{
    void ApplyNewSearchStartPositionOffsetZ(HandTeachingOffset settings);

    void SaveAllSettings();
}
