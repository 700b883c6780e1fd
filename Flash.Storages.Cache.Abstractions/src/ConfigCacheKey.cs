/*
 * Lists the configuration items the cache can hold, and attaches to each, through attributes, the
 * type its content is stored as and the relative path of its file. A few members also carry
 * System.ComponentModel's ReadOnly(true) or a list of compatible instrument types. Attributes on
 * enum members can only be read through reflection on the member's field. Because of that, the
 * name used to reach a key decides which attributes are found. The members at the end are aliases:
 * they share a value with an earlier key, but their own fields carry no attributes.
 */
using System.ComponentModel;
using Flash.Configuration;
using Flash.Configuration.Microplate;
using Flash.Configuration.Sequence;
using Flash.Features.LowLevel.ImagingPosition.Abstractions.Settings;
using Flash.Common.Configuration;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Common.Instrument;
using Flash.DataModel.MechanicalTeaching;
using Flash.DataModel.Suite;
using Flash.Storages.Cache.Abstractions.Attributes;

namespace Flash.Storages.Cache.Abstractions
{
    /// <summary>
    /// Values are implicit and run from 0 in declaration order. Inserting or reordering a member
    /// therefore changes the number of every key after it, and any integer that was stored or
    /// compared for those keys.
    /// </summary>
    public enum ConfigCacheKey
    {
        /// <summary>
        /// ApplicationSettings is 0 and Audio is 1, and so on down the list. Instrument is 6 and
        /// SuiteConnectionSettings is 7.
        /// </summary>
        [CacheType(typeof(ApplicationSettingsConfigJson))]
        [PathForConfigFile("Config/ApplicationSettings")]
        ApplicationSettings,

        [CacheType(typeof(AudioConfigJson))]
        [PathForConfigFile("Config/Audio")]
        Audio,

        [CacheType(typeof(AutoRetractSettingJson))]
        [PathForConfigFile("Config/AutoRetract")]
        AutoRetract,

        [CacheType(typeof(CalibrationPlateTypeConfigJson))]
        [PathForConfigFile("Config/CalibrationPlateType")]
        CalibrationPlateType, 

        /// <summary>
        /// The enum member and its CacheType share the name HandCameraTuning. Inside typeof only
        /// types and namespaces are looked up, so the argument still resolves to the type.
        /// </summary>
        [CacheType(typeof(HandCameraTuning))]
        [PathForConfigFile("Config/HandCameraTuning")]
        HandCameraTuning,

        [CacheType(typeof(IluminatorConfigJson))]
        [PathForConfigFile("Config/IluminatorConfig")]
        IluminatorConfig,

        [CacheType(typeof(InstrumentSettingsJson))]
        [PathForConfigFile("Config/Instrument")]
        Instrument,

        [CacheType(typeof(SuiteConnectionSettings))]
        [PathForConfigFile("Config/SuiteConnectionSettings")]
        SuiteConnectionSettings,

        [CacheType(typeof(SupportPackageConfigJson))]
        [PathForConfigFile("Config/SupportPackage")]
        SupportPackage,

        [CacheType(typeof(SystemFeatureConfigJson))]
        [PathForConfigFile("Config/SystemFeature")]
        SystemFeature,

        [CacheType(typeof(TemporaryDataCleanerConfigJson))]
        [PathForConfigFile("Config/TemporaryDataCleaner")]
        TemporaryDataCleaner,

        /// <summary>
        /// ReadOnly(true) is the standard System.ComponentModel attribute. It marks this key, and
        /// FakeTestCases further down, as read-only for any code that reads the attribute from the
        /// member.
        /// </summary>
        [CacheType(typeof(TimeEstimationConfigJson))]
        [PathForConfigFile("Config/TimeEstimation")]
        [ReadOnly(true)]
        TimeEstimation,

        [CacheType(typeof(BarcodeScannerModuleSettings))]
        [PathForConfigFile("Config/BarcodeScanner/BarcodeScanner")]
        BarcodeScanner,

        /// <summary>
        /// Drawer0 and Drawer1 store the same DrawerModuleSettings type. Only the file path tells
        /// them apart, so each new drawer needs its own member and path. The same holds for the two
        /// thermocyclers.
        /// </summary>
        [CacheType(typeof(DrawerModuleSettings))]
        [PathForConfigFile("Config/Drawer/Drawer0")]
        Drawer0,

        [CacheType(typeof(DrawerModuleSettings))]
        [PathForConfigFile("Config/Drawer/Drawer1")]
        Drawer1,

        [CacheType(typeof(HandModuleSettings))]
        [PathForConfigFile("Config/Hand/Hand")]
        Hand,

        [CacheType(typeof(ImagerModuleSettings))]
        [PathForConfigFile("Config/Imager/Imager")]
        Imager,

        /// <summary>
        /// The full name pins the cached type to the one in the Flash.Configuration namespace.
        /// </summary>
        [CacheType(typeof(Flash.Configuration.ImagingSettings))]
        [PathForConfigFile("Config/Imager/ImagingSettings")]
        ImagingSettings,

        /// <summary>
        /// The three labware keys all hold a MicroplateReference and differ only in the file name
        /// under Config/Labware.
        /// </summary>
        [CacheType(typeof(MicroplateReference))]
        [PathForConfigFile("Config/Labware/ImagerCalibrationPlate")]
        LabwareImagerCalibrationPlate,

        [CacheType(typeof(MicroplateReference))]
        [PathForConfigFile("Config/Labware/Q24HVH1")]
        LabwareQ24HVH1,

        [CacheType(typeof(MicroplateReference))]
        [PathForConfigFile("Config/Labware/ThermocyclerCalibrationPlate")]
        LabwareThermocyclerCalibrationPlate, 

        [CacheType(typeof(PrimerRollerModuleSettings))]
        [PathForConfigFile("Config/PrimerRoller/PrimerRoller")]
        PrimerRoller,

        [CacheType(typeof(OverUndershootSettings))]
        [PathForConfigFile("Config/Thermocycler/OverUndershoot")]
        ThermocyclerOverUndershoot, 

        [CacheType(typeof(TCModuleSettings))]
        [PathForConfigFile("Config/Thermocycler/Thermocycler0")]
        Thermocycler0,

        [CacheType(typeof(TCModuleSettings))]
        [PathForConfigFile("Config/Thermocycler/Thermocycler1")]
        Thermocycler1,

        /// <summary>
        /// Slot status is kept in one file per drawer. The numeric suffix matches Drawer0 and
        /// Drawer1 above, and the aliases at the end give these two keys other names.
        /// </summary>
        [CacheType(typeof(DrawerSlotsStatus))]
        [PathForConfigFile("Config/Drawer/SlotsStatus/DrawerSlotsStatus0")]
        DrawerSlotsStatus0,

        [CacheType(typeof(DrawerSlotsStatus))]
        [PathForConfigFile("Config/Drawer/SlotsStatus/DrawerSlotsStatus1")]
        DrawerSlotsStatus1,

        [CacheType(typeof(HandTeachingOffset))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/TeachingSensorOffset")]
        TeachingSensorOffset,

        [CacheType(typeof(CaptureSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Imager/CalibrationCaptureSettings")]
        CalibrationCaptureSettings,

        [CacheType(typeof(FillingCalibrationSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/PrimerRoller/FillingCalibrationSetting")]
        FillingCalibrationSettings,

        [CacheType(typeof(RollCalibrationSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/PrimerRoller/RollCalibrationSetting")]
        RollCalibrationSettings,

        [CacheType(typeof(ThermocycleCalibrationSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Thermocycler/CyclerCalibrationSettings")]
        CyclerCalibrationSettings,

        /// <summary>
        /// The three plate-reference keys share PlateReferenceData, one file per target module,
        /// under MechanicalTeaching/Hand/PlateReferences.
        /// </summary>
        [CacheType(typeof(PlateReferenceData))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/PlateReferences/PlateReferenceDrawer")]
        PlateReferenceDrawer,

        [CacheType(typeof(PlateReferenceData))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/PlateReferences/PlateReferencePrimerRoller")]
        PlateReferencePrimerRoller,

        [CacheType(typeof(PlateReferenceData))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/PlateReferences/PlateReferenceThermocycler")]
        PlateReferenceThermocycler,

        /// <summary>
        /// These three hand sequence-template keys all hold a SequenceTemplateList. So does
        /// PrimerRollerRollCalibrationTemplate further down, which reads from a different folder.
        /// </summary>
        [CacheType(typeof(SequenceTemplateList))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/SequenceTemplates/HandToDrawer")]
        HandToDrawer,

        [CacheType(typeof(SequenceTemplateList))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/SequenceTemplates/HandToPrimerRoller")]
        HandToPrimerRoller,

        [CacheType(typeof(SequenceTemplateList))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/SequenceTemplates/HandToThermocycler")]
        HandToThermocycler,

        /// <summary>
        /// TeachCycler1 has no CompatibleWithInstrument attribute. TeachCycler2 is limited to Q12.
        /// </summary>
        [CacheType(typeof(HandTeachingSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/TeachingSettings/TeachCycler1")]
        TeachCycler1,

        [CacheType(typeof(HandTeachingSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/TeachingSettings/TeachCycler2")]
        [CompatibleWithInstrument(InstrumentType.Q12)]
        TeachCycler2,

        [CacheType(typeof(HandTeachingSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/TeachingSettings/TeachDrawer1Slot1")]
        TeachDrawer1Slot1,

        /// <summary>
        /// Slots 2 to 4 of drawer 1 list both A12 and Q12. All four slots of drawer 2 list only
        /// Q12.
        /// </summary>
        [CacheType(typeof(HandTeachingSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/TeachingSettings/TeachDrawer1Slot2")]
        [CompatibleWithInstrument(InstrumentType.A12, InstrumentType.Q12)]
        TeachDrawer1Slot2,

        [CacheType(typeof(HandTeachingSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/TeachingSettings/TeachDrawer1Slot3")]
        [CompatibleWithInstrument(InstrumentType.A12, InstrumentType.Q12)]
        TeachDrawer1Slot3,

        [CacheType(typeof(HandTeachingSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/TeachingSettings/TeachDrawer1Slot4")]
        [CompatibleWithInstrument(InstrumentType.A12, InstrumentType.Q12)]
        TeachDrawer1Slot4,

        [CacheType(typeof(HandTeachingSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/TeachingSettings/TeachDrawer2Slot1")]
        [CompatibleWithInstrument(InstrumentType.Q12)]
        TeachDrawer2Slot1,

        [CacheType(typeof(HandTeachingSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/TeachingSettings/TeachDrawer2Slot2")]
        [CompatibleWithInstrument(InstrumentType.Q12)]
        TeachDrawer2Slot2,

        [CacheType(typeof(HandTeachingSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/TeachingSettings/TeachDrawer2Slot3")]
        [CompatibleWithInstrument(InstrumentType.Q12)]
        TeachDrawer2Slot3,

        [CacheType(typeof(HandTeachingSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/TeachingSettings/TeachDrawer2Slot4")]
        [CompatibleWithInstrument(InstrumentType.Q12)]
        TeachDrawer2Slot4,

        [CacheType(typeof(HandTeachingSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/Hand/TeachingSettings/TeachPrimerRoller")]
        TeachPrimerRoller,

        /// <summary>
        /// The file name starts with a lower-case letter, unlike the others. On a case-sensitive
        /// file system the path must match exactly. The key is also marked read-only.
        /// </summary>
        [CacheType(typeof(FakeTestCasesSettings))]
        [PathForConfigFile("Config/fakeTestCases")]
        [ReadOnly(true)]
        FakeTestCases,
        
        [CacheType(typeof(NorvoLioSettings))]
        [PathForConfigFile("Config/NorvoLioSettings")]
        NorvoLioSettings,

        [CacheType(typeof(SystemSettings))]
        [PathForConfigFile("Config/SystemSettings")]
        SystemSettings,

        [CacheType(typeof(SequenceTemplateList))]
        [PathForConfigFile("Config/MechanicalTeaching/PrimerRoller/SequenceTemplates/RollCalibrationTemplate")]
        PrimerRollerRollCalibrationTemplate,

        [CacheType(typeof(RollerExchangeSettings))]
        [PathForConfigFile("Config/MechanicalTeaching/PrimerRoller/RollerExchangeSetting")]
        RollerExchangeSettings,

        // Other names callers use for the keys above: the same key and file.
        InstrumentSettingsJson = Instrument,
        /// <summary>
        /// An alias holds the same number as its target, here 7. A switch cannot use both names as
        /// case labels, because the compiler rejects duplicate case values.
        /// </summary>
        SuiteConnection = SuiteConnectionSettings,
        /// <summary>
        /// SuiteConnection and SuiteSettings both equal SuiteConnectionSettings. That makes three
        /// names for one key and one file.
        /// </summary>
        SuiteSettings = SuiteConnectionSettings,
        FakeTestCasesSettings = FakeTestCases,
        CalibrationPlateTypeConfig = CalibrationPlateType,
        TemporaryDataCleanerConfigJson = TemporaryDataCleaner,
        HandTeachingOffset = TeachingSensorOffset,
        /// <summary>
        /// When a key holds one of these shared values, ToString may return either name. Looking up
        /// the field by that string can then land on the alias, which has no CacheType or
        /// PathForConfigFile.
        /// </summary>
        HandModuleSettings = Hand,
        ImagerModuleSettings = Imager,
        BarcodeScannerModuleSettings = BarcodeScanner,
        /// <summary>
        /// Both the singular and plural spellings point to PrimerRoller.
        /// </summary>
        PrimerRollerModuleSetting = PrimerRoller,
        PrimerRollerModuleSettings = PrimerRoller,
        /// <summary>
        /// Plates map to DrawerSlotsStatus0, which is 26, and caps map to DrawerSlotsStatus1, which
        /// is 27.
        /// </summary>
        PlatesDrawerSlotsStatus = DrawerSlotsStatus0,
        CapsDrawerSlotsStatus = DrawerSlotsStatus1
    }
}
