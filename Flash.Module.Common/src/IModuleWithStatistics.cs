/*
 * Adds operations for persisting statistics, counting module usage and recording calibration
 * dates.
 */
using Flash.DataModel.Modules;

namespace Flash.Module.Common
{
    public interface IModuleWithStatistics<TStateType> : IModule<TStateType>, IModuleWithDebugInfos
    {
        void SaveStatistics();
        void IncrementModuleUsageCount();
        void UpdateCalibrationDate();
    }
}
