using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Configuration;
using Flash.Configuration.Extensions;
using Flash.Configuration.Microplate;
using Flash.Configuration.Sequence;
using Flash.DataModel.MechanicalTeaching;
using Flash.DataModel.Modules;
using Flash.Features.LowLevel.ImagingPosition.Abstractions.Settings;

namespace Flash.Storages.Cache.Abstractions.Extensions
{
    /// <summary>
    ///     Typed getters for the configuration held by the cache.
    /// </summary>
    public static class CacheServiceExtensions
    {
        public static ApplicationSettingsConfigJson GetApplicationSettingsConfigJson(this IConfigCache cache) =>
            cache.GetConfigCacheItem<ApplicationSettingsConfigJson>(ConfigCacheKey.ApplicationSettings);

        public static NorvoLioSettings GetNorvoLioSettingsConfigJson(this IConfigCache cache) =>
            cache.GetConfigCacheItem<NorvoLioSettings>(ConfigCacheKey.NorvoLioSettings);

        public static InstrumentSettingsJson GetInstrumentSettingsJson(this IConfigCache cache) =>
            cache.GetConfigCacheItem<InstrumentSettingsJson>(ConfigCacheKey.InstrumentSettingsJson);

        public static SystemFeatureConfigJson GetSystemFeatureConfig(this IConfigCache cache) =>
            cache.GetConfigCacheItem<SystemFeatureConfigJson>(ConfigCacheKey.SystemFeature);

        public static SystemSettings GetSystemSettings(this IConfigCache cache) =>
            cache.GetConfigCacheItem<SystemSettings>(ConfigCacheKey.SystemSettings);

        public static FakeTestCasesSettings GetFakeTestCases(this IConfigCache cache) =>
            cache.GetConfigCacheItem<FakeTestCasesSettings>(ConfigCacheKey.FakeTestCases);

        public static SupportPackageConfigJson GetSupportPackageSettings(this IConfigCache cache) =>
            cache.GetConfigCacheItem<SupportPackageConfigJson>(ConfigCacheKey.SupportPackage);

        public static TimeEstimationConfigJson GetTimeEstimationConfigJson(this IConfigCache cache) =>
            cache.GetConfigCacheItem<TimeEstimationConfigJson>(ConfigCacheKey.TimeEstimation);

        public static HandModuleSettings GetHandModuleSettings(this IConfigCache cache) =>
            cache.GetConfigCacheItem<HandModuleSettings>(ConfigCacheKey.Hand);

        public static ImagerModuleSettings GetImagerModuleSettings(this IConfigCache cache) =>
            cache.GetConfigCacheItem<ImagerModuleSettings>(ConfigCacheKey.Imager);

        public static ImagingSettings GetImagingSettings(this IConfigCache cache) =>
            cache.GetConfigCacheItem<ImagingSettings>(ConfigCacheKey.ImagingSettings);

        public static BarcodeScannerModuleSettings GetBarcodeScannerModuleSettings(this IConfigCache cache) =>
            cache.GetConfigCacheItem<BarcodeScannerModuleSettings>(ConfigCacheKey.BarcodeScanner);

        public static PrimerRollerModuleSettings GetPrimerRollerModuleSettings(this IConfigCache cache) =>
            cache.GetConfigCacheItem<PrimerRollerModuleSettings>(ConfigCacheKey.PrimerRoller);

        public static HandCameraTuning GetHandCameraTuningConfigJson(this IConfigCache cache) =>
            cache.GetConfigCacheItem<HandCameraTuning>(ConfigCacheKey.HandCameraTuning);

        public static CaptureSettings GetCaptureSettings(this IConfigCache cache) =>
            cache.GetConfigCacheItem<CaptureSettings>(ConfigCacheKey.CalibrationCaptureSettings);

        public static HandTeachingOffset GetHandTeachingOffset(this IConfigCache cache) =>
            cache.GetConfigCacheItem<HandTeachingOffset>(ConfigCacheKey.HandTeachingOffset);

        public static ThermocycleCalibrationSettings GetCyclerCalibrationSettings(this IConfigCache cache) =>
            cache.GetConfigCacheItem<ThermocycleCalibrationSettings>(ConfigCacheKey.CyclerCalibrationSettings);

        public static RollCalibrationSettings GetRollCalibrationSettings(this IConfigCache cache) =>
            cache.GetConfigCacheItem<RollCalibrationSettings>(ConfigCacheKey.RollCalibrationSettings);

        public static FillingCalibrationSettings GetFillingCalibrationSettings(this IConfigCache cache) =>
            cache.GetConfigCacheItem<FillingCalibrationSettings>(ConfigCacheKey.FillingCalibrationSettings);

        public static SequenceTemplateList GetPrimerRollerRollSequenceTemplate(this IConfigCache cache) =>
            cache.GetConfigCacheItem<SequenceTemplateList>(ConfigCacheKey.PrimerRollerRollCalibrationTemplate);

        /// <summary>
        ///     Labware of the thermocycler calibration plate (cycler cartridge); its barcode pattern tells such plates apart.
        /// </summary>
        public static MicroplateReference GetCyclerCartridgeLabware(this IConfigCache cache) =>
            cache.GetConfigCacheItem<MicroplateReference>(ConfigCacheKey.LabwareThermocyclerCalibrationPlate);

        /// <summary>
        ///     Settings of a drawer by module name (<c>Drawer0</c>, <c>Drawer1</c>) and the key to save them under.
        /// </summary>
        public static (DrawerModuleSettings, ConfigCacheKey) GetDrawerModuleSettings(this IConfigCache cache, string moduleName)
        {
            var key = Enum.Parse<ConfigCacheKey>(moduleName, true);
            return (cache.GetConfigCacheItem<DrawerModuleSettings>(key), key);
        }

        /// <summary>
        ///     Settings of a thermocycler by module name (<c>Thermocycler0</c>, <c>Thermocycler1</c>) and the key to save them under.
        /// </summary>
        public static (TCModuleSettings, ConfigCacheKey) GetThermocyclerModuleSettings(this IConfigCache cache, string moduleName)
        {
            var key = Enum.Parse<ConfigCacheKey>(moduleName, true);
            return (cache.GetConfigCacheItem<TCModuleSettings>(key), key);
        }

        /// <summary>
        ///     Teaching settings of a teaching target (<c>TeachDrawer1Slot1</c>, <c>TeachPrimerRoller</c>, ...).
        /// </summary>
        public static HandTeachingSettings GetHandTeachingSettings(this IConfigCache cache, string targetName) =>
            cache.GetConfigCacheItem<HandTeachingSettings>(Enum.Parse<ConfigCacheKey>(targetName, true));

        /// <summary>
        ///     Teaching settings of every target the instrument type has.
        /// </summary>
        public static IDictionary<ConfigCacheKey, HandTeachingSettings> GetAllHandTeachingSettings(this IConfigCache cache)
        {
            var instrumentType = cache.GetInstrumentSettingsJson().Type;
            return Enum.GetValues<ConfigCacheKey>()
                       .Distinct()
                       .Where(key => key.GetCacheType() == typeof(HandTeachingSettings) && key.IsCompatibleWithInstrument(instrumentType))
                       .ToDictionary(key => key, key => cache.GetConfigCacheItem<HandTeachingSettings>(key));
        }

        public static SequenceTemplateList GetHandSequenceTemplate(this IConfigCache cache, ModuleType moduleType) =>
            cache.GetConfigCacheItem<SequenceTemplateList>(moduleType switch
            {
                ModuleType.PrimerRoller => ConfigCacheKey.HandToPrimerRoller,
                ModuleType.Cycler => ConfigCacheKey.HandToThermocycler,
                _ => ConfigCacheKey.HandToDrawer
            });

        public static PlateReferenceData GetPlateReferenceSettings(this IConfigCache cache, ModuleType moduleType) =>
            cache.GetConfigCacheItem<PlateReferenceData>(moduleType switch
            {
                ModuleType.PrimerRoller => ConfigCacheKey.PlateReferencePrimerRoller,
                ModuleType.Cycler => ConfigCacheKey.PlateReferenceThermocycler,
                _ => ConfigCacheKey.PlateReferenceDrawer
            });
    }
}
