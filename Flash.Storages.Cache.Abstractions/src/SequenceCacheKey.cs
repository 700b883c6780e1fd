using Flash.Storages.Cache.Abstractions.Attributes;

namespace Flash.Storages.Cache.Abstractions
{
    /// <summary>
    ///     Sequence files (XML, <c>.sequence</c>). Module sequences are named
    ///     <c>{ModuleType}Sequences{Sequence}</c> (see ModuleWithSequence).
    /// </summary>
    public enum SequenceCacheKey
    {
        [PathForConfigFile("Config/Sequences/Hand/Home")]
        HandSequencesHome,

        [PathForConfigFile("Config/Sequences/Hand/Escape")]
        HandSequencesEscape,

        [PathForConfigFile("Config/Sequences/Hand/ScanDrawer1Slot1")]
        HandSequencesScanDrawer1Slot1,

        [PathForConfigFile("Config/Sequences/Hand/ScanDrawer1Slot2")]
        HandSequencesScanDrawer1Slot2,

        [PathForConfigFile("Config/Sequences/Hand/ScanDrawer1Slot3")]
        HandSequencesScanDrawer1Slot3,

        [PathForConfigFile("Config/Sequences/Hand/ScanDrawer1Slot4")]
        HandSequencesScanDrawer1Slot4,

        [PathForConfigFile("Config/Sequences/Hand/ScanDrawer2Slot1")]
        HandSequencesScanDrawer2Slot1,

        [PathForConfigFile("Config/Sequences/Hand/ScanDrawer2Slot2")]
        HandSequencesScanDrawer2Slot2,

        [PathForConfigFile("Config/Sequences/Hand/ScanDrawer2Slot3")]
        HandSequencesScanDrawer2Slot3,

        [PathForConfigFile("Config/Sequences/Hand/ScanDrawer2Slot4")]
        HandSequencesScanDrawer2Slot4,

        [PathForConfigFile("Config/Sequences/Hand/StoreToDrawer1Slot1")]
        HandSequencesStoreToDrawer1Slot1,

        [PathForConfigFile("Config/Sequences/Hand/StoreToDrawer1Slot2")]
        HandSequencesStoreToDrawer1Slot2,

        [PathForConfigFile("Config/Sequences/Hand/StoreToDrawer1Slot3")]
        HandSequencesStoreToDrawer1Slot3,

        [PathForConfigFile("Config/Sequences/Hand/StoreToDrawer1Slot4")]
        HandSequencesStoreToDrawer1Slot4,

        [PathForConfigFile("Config/Sequences/Hand/StoreToDrawer2Slot1")]
        HandSequencesStoreToDrawer2Slot1,

        [PathForConfigFile("Config/Sequences/Hand/StoreToDrawer2Slot2")]
        HandSequencesStoreToDrawer2Slot2,

        [PathForConfigFile("Config/Sequences/Hand/StoreToDrawer2Slot3")]
        HandSequencesStoreToDrawer2Slot3,

        [PathForConfigFile("Config/Sequences/Hand/StoreToDrawer2Slot4")]
        HandSequencesStoreToDrawer2Slot4,

        [PathForConfigFile("Config/Sequences/Hand/RetrieveFromDrawer1Slot1")]
        HandSequencesRetrieveFromDrawer1Slot1,

        [PathForConfigFile("Config/Sequences/Hand/RetrieveFromDrawer1Slot2")]
        HandSequencesRetrieveFromDrawer1Slot2,

        [PathForConfigFile("Config/Sequences/Hand/RetrieveFromDrawer1Slot3")]
        HandSequencesRetrieveFromDrawer1Slot3,

        [PathForConfigFile("Config/Sequences/Hand/RetrieveFromDrawer1Slot4")]
        HandSequencesRetrieveFromDrawer1Slot4,

        [PathForConfigFile("Config/Sequences/Hand/RetrieveFromDrawer2Slot1")]
        HandSequencesRetrieveFromDrawer2Slot1,

        [PathForConfigFile("Config/Sequences/Hand/RetrieveFromDrawer2Slot2")]
        HandSequencesRetrieveFromDrawer2Slot2,

        [PathForConfigFile("Config/Sequences/Hand/RetrieveFromDrawer2Slot3")]
        HandSequencesRetrieveFromDrawer2Slot3,

        [PathForConfigFile("Config/Sequences/Hand/RetrieveFromDrawer2Slot4")]
        HandSequencesRetrieveFromDrawer2Slot4,

        [PathForConfigFile("Config/Sequences/Hand/StoreToImager")]
        HandSequencesStoreToImager,

        [PathForConfigFile("Config/Sequences/Hand/StoreToPrimerRoller")]
        HandSequencesStoreToPrimerRoller,

        [PathForConfigFile("Config/Sequences/Hand/StoreToCycler1")]
        HandSequencesStoreToCycler1,

        [PathForConfigFile("Config/Sequences/Hand/StoreToCycler2")]
        HandSequencesStoreToCycler2,

        [PathForConfigFile("Config/Sequences/Hand/RetrieveFromImager")]
        HandSequencesRetrieveFromImager,

        [PathForConfigFile("Config/Sequences/Hand/RetrieveFromPrimerRoller")]
        HandSequencesRetrieveFromPrimerRoller,

        [PathForConfigFile("Config/Sequences/Hand/RetrieveFromCycler1")]
        HandSequencesRetrieveFromCycler1,

        [PathForConfigFile("Config/Sequences/Hand/RetrieveFromCycler2")]
        HandSequencesRetrieveFromCycler2,

        [PathForConfigFile("Config/Sequences/Hand/SecureForTransport")]
        HandSequencesSecureForTransport,

        [PathForConfigFile("Config/Sequences/PrimerRoller/Clamp")]
        PrimerRollerSequencesClamp,

        [PathForConfigFile("Config/Sequences/PrimerRoller/UnClamp")]
        PrimerRollerSequencesUnClamp,

        [PathForConfigFile("Config/Sequences/PrimerRoller/PrepareToRoll")]
        PrimerRollerSequencesPrepareToRoll,

        [PathForConfigFile("Config/Sequences/PrimerRoller/Roll")]
        PrimerRollerSequencesRoll,

        [PathForConfigFile("Config/Sequences/PrimerRoller/Escape")]
        PrimerRollerSequencesEscape,

        [PathForConfigFile("Config/Sequences/PrimerRoller/Home")]
        PrimerRollerSequencesHome,

        [PathForConfigFile("Config/Sequences/PrimerRoller/Abort")]
        PrimerRollerSequencesAbort,

        [PathForConfigFile("Config/Sequences/PrimerRoller/ServiceUnClamp")]
        PrimerRollerSequencesServiceUnClamp,

        [PathForConfigFile("Config/Sequences/Thermocycler/Clamp")]
        CyclerSequencesClamp,

        [PathForConfigFile("Config/Sequences/Thermocycler/ClampCartridge")]
        CyclerSequencesClampCartridge,

        [PathForConfigFile("Config/Sequences/Thermocycler/CoolingDown")]
        CyclerSequencesCoolingDown,

        [PathForConfigFile("Config/Sequences/Thermocycler/Home")]
        CyclerSequencesHome,

        [PathForConfigFile("Config/Sequences/Thermocycler/MoveToAvoidPlateCollision")]
        CyclerSequencesMoveToAvoidPlateCollision,

        [PathForConfigFile("Config/Sequences/Thermocycler/ShortUnClamp")]
        CyclerSequencesShortUnClamp,

        [PathForConfigFile("Config/Sequences/Thermocycler/UnClamp")]
        CyclerSequencesUnClamp,

        [PathForConfigFile("Config/Sequences/PrimerRoller/RollCalibration")]
        PrimerRollerRollCalibration,

        [PathForConfigFile("Config/Sequences/Instrument/TransportLock")]
        InstrumentSequenceTransportLock
    }
}
