/*
 * Defines the integer status codes used across the instrument software. Each code carries a
 * System.ComponentModel.DescriptionAttribute whose text reflection can read from the member's
 * field. Zero means success and has six names: Ok plus five aliases that the compiler gives the
 * same constant. Failure codes below 20000 sit mostly in numeric blocks of a hundred, for example
 * the 300s, where CyclerGenericError is 300 and CyclerInitError is 399. Inside those blocks, a
 * member without an initializer takes the previous member's value plus one, so its value depends
 * on declaration order. A separate list gives explicit values from 20000 to 20236, except for nine
 * members that take values inside the lower blocks, which leaves nine matching gaps.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Flash.Common.ServiceResponse
{
    /// <summary>
    /// No underlying type is named, so the enum is int. Explicit values are scattered out of
    /// numeric order; for example, GenericApiError = 8000 is declared after ClearModuleFaultError =
    /// 11001. Only the implicit runs depend on position, and each of those runs is bounded by the
    /// next explicit member. C# accepts two members with the same value without complaint, and they
    /// simply become aliases. An implicit run that grows into an existing explicit value therefore
    /// produces a silent duplicate rather than a build error.
    /// </summary>
    public enum ServiceResponseCode
    {
        /// <summary>
        /// Ok has no initializer and comes first, so it is 0, the enum's default. A field of this
        /// type that was never assigned, or default(ServiceResponseCode), therefore reads as Ok.
        /// The aliases declared near the end of the enum are bound to this member.
        /// </summary>
        [System.ComponentModel.Description("None")]
        Ok,

        /// <summary>
        /// ModuleInitError follows Ok implicitly and is 1. Each \\n pair in this text is the two
        /// characters backslash and n, because the backslash itself is escaped; any line break has
        /// to be produced by whatever renders the description.
        /// </summary>
        [System.ComponentModel.Description("The instrument or some modules could not be initialized.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        ModuleInitError,

        /// <summary>
        /// FwUnexpectedReboot takes 2, one past ModuleInitError.
        /// </summary>
        [System.ComponentModel.Description("The firmware performed an unexpected reboot.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        FwUnexpectedReboot,

        /// <summary>
        /// CswUnexpectedShutdown takes 3. The next member is fixed at 28, and no member anywhere in
        /// the enum has a value from 4 to 19.
        /// </summary>
        [System.ComponentModel.Description("CSW Unexpected Shutdown")]
        CswUnexpectedShutdown,

        /// <summary>
        /// NoEnoughSpaceForUpdate is pinned to 28. The run that starts at DiscNoWriteAccess = 20
        /// ends at NotSupportedSimulationMode = 27, so 28 lies directly after it. One more implicit
        /// member added at the end of that run would also get 28 and silently become an alias of
        /// this code.
        /// </summary>
        [System.ComponentModel.Description("There is no enough space on the Instrument to proceed with the update. Delete temporary data to free up some disk space. Contact your local administrator for assistance. If the problem still exists, please contact RALSATRA Technical Services.")]
        NoEnoughSpaceForUpdate = 28,

        //Hand Errors
        [System.ComponentModel.Description("Failed to initialize Hand module.")]
        HandInitError = 199,
        //PrimerRoller Errors
        [System.ComponentModel.Description("Failed to initialize PrimerRoller module.")]
        PrimerRollerInitError = 299,
        //Cycler Errors
        [System.ComponentModel.Description("Failed to initialize Cycler module.")]
        CyclerInitError = 399,
        //Imager Errors
        [System.ComponentModel.Description("Failed to initialize Imager module.")]
        ImagerInitError = 499,
        //Drawer Errors
        [System.ComponentModel.Description("Failed to initialize Drawer module.")]
        DrawerInitError = 699,
        //Barcode Scanner Errors
        [System.ComponentModel.Description("Failed to initialize Barcode Scanner module.")]
        BarcodeScannerInitError = 129,

        //Hand Errors
        [System.ComponentModel.Description("A critical error has been detected in the gripper module. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        HandGenericError = 100,
        //PrimerRoller Errors
        [System.ComponentModel.Description("A critical error has been detected in the partitioning module. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        PrimerRollerGenericError = 200,
        //Cycler Errors
        [System.ComponentModel.Description("A critical error is detected in the thermocycler module. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        CyclerGenericError = 300,
        //Imager Errors
        [System.ComponentModel.Description("A critical error is detected in the imaging module. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        ImagerGenericError = 400,
        //Drawer Errors
        [System.ComponentModel.Description("A critical error is detected in the drawer. Contact your local admnistrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        DrawerGenericError = 600,
        //Sensor Errors

        [System.ComponentModel.Description("There is a generic issue with sensors. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SensorGenericError = 40,

        /// <summary>
        /// SensorReadError follows SensorGenericError = 40 and is 41. The implicit run continues to
        /// SensorReadOutValueError = 45.
        /// </summary>
        [System.ComponentModel.Description("The communication to sensor is failed. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SensorReadError,

        /// <summary>
        /// InvalidSensorType is 42. Like several other members, its text starts with the fixed
        /// prefix "No Reference - " followed by a short label rather than a full sentence. Code
        /// that looks for that prefix could tell these members apart from the longer
        /// paragraph-style messages.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Invalid sensor type")]
        InvalidSensorType,

        /// <summary>
        /// UnavailableSensor is 43. The per-module codes HandUnavailableSensor = 142 and
        /// PrimerRollerUnavailableSensor = 242 do not share these last two digits, so module codes
        /// cannot be built by adding a hundred to this value.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Unavailable sensor")]
        UnavailableSensor,

        /// <summary>
        /// PlateStillDetected is 44, and it does match the per-module variants:
        /// HandPlateStillDetected = 144, PrimerRollerPlateStillDetected = 244,
        /// CyclerPlateStillDetected = 344 and DrawerPlateStillDetected = 644 all end in 44.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Plate still detected")]
        PlateStillDetected,

        /// <summary>
        /// SensorReadOutValueError is 45, the last of the run from 40. InstrumentOutOfService is
        /// pinned to 50, so no member has a value from 46 to 49.
        /// </summary>
        [System.ComponentModel.Description("Sensor: read-out value too small/large, sensor may be damaged")]
        SensorReadOutValueError,

        /// <summary>
        /// InstrumentOutOfService is fixed at 50. No implicit member follows it before the next
        /// explicit value, 60.
        /// </summary>
        [System.ComponentModel.Description("This instrument is out of service and cannot be used to run a plate. Please contact support for assistance.")]
        InstrumentOutOfService = 50,

        /// <summary>
        /// HomingError is 60. The module homing codes HandHomingError = 160,
        /// PrimerRollerHomingError = 260, CyclerHomingError = 360, ImagerHomingError = 460 and
        /// DrawerHomingError = 660 repeat the last two digits 60 within each module's hundred.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Homing error")]
        HomingError = 60,

        /// <summary>
        /// MovingError is 70. HandMovingError = 170, PrimerRollerMovingError = 270,
        /// ImagerMovingError = 470 and DrawerMovingError = 670 follow the same pattern; no Cycler
        /// member has the value 370.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Moving error")]
        MovingError = 70,

        /// <summary>
        /// FollowingError is 80, and it has per-module counterparts at 180, 280, 380, 480 and 680,
        /// declared further down.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Following error")]
        FollowingError = 80,

        /// <summary>
        /// ClearFaultsError is 91 and starts an implicit run: TemperatureWarning = 92,
        /// TemperatureError = 93, RunSequenceError = 94. RequiredModuleFaulted is pinned to 95
        /// further down. Adding a member after RunSequenceError would therefore give a second 95.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Clear Faults error")]
        ClearFaultsError = 91,

        /// <summary>
        /// TemperatureWarning is 92. HandTemperatureWarning is 192, which keeps the same last two
        /// digits in the hundred block of Hand-prefixed members.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Temperature warning")]
        TemperatureWarning,

        /// <summary>
        /// TemperatureError is 93, and HandTemperatureError is 193.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Temperature error")]
        TemperatureError,

        /// <summary>
        /// RunSequenceError is 94, the last member of the run starting at ClearFaultsError = 91. It
        /// sits in the slot that HandSkippedError = 194 occupies in the Hand block.
        /// </summary>
        [System.ComponentModel.Description("An error prevented the instrument from completing a movement sequence. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        RunSequenceError,

        /// <summary>
        /// DiscNoWriteAccess is fixed at 20, and the seven members after it take 21 to 27 in order.
        /// Because every member of that run is implicit, reordering them swaps their numbers.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Disc: no write access")]
        DiscNoWriteAccess = 20,

        /// <summary>
        /// DiscNotEnoughSpace is 21. DiskFull = 20019 and NotEnoughDiskSpace = 20118 further down
        /// have similar names but different values, so code matching on one of them does not match
        /// the others.
        /// </summary>
        [System.ComponentModel.Description("Low disk space.\\n\\nYou do not have enough disk space to proceed with this task. Delete temporary data to free up some disk space. Contact your local administrator for assistance.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        DiscNotEnoughSpace,

        /// <summary>
        /// SpBackupDateRangeNotFound is 22. NoLogsFromDateRange = 20111, declared later, is a
        /// separate value.
        /// </summary>
        [System.ComponentModel.Description("There are no logs found for selected date range.")]
        SpBackupDateRangeNotFound,

        /// <summary>
        /// DiskNotFound is 23. NoRemovableDiskFound = 20114 and NoValidRemovableDiskWasFound =
        /// 20115 are distinct codes.
        /// </summary>
        [System.ComponentModel.Description("USB drive is not connected. Connect the USB drive to download the file.")]
        DiskNotFound,

        /// <summary>
        /// BackupVersionNotMatch is 24, the next value after DiskNotFound.
        /// </summary>
        [System.ComponentModel.Description("The upload cannot be completed because this backup is created in a version that is not compatible with the current version of the software.")]
        BackupVersionNotMatch,

        /// <summary>
        /// BackupFileNotFound is 25.
        /// </summary>
        [System.ComponentModel.Description("Backup file could not be found.")]
        BackupFileNotFound,

        /// <summary>
        /// GenericIOError is 26.
        /// </summary>
        [System.ComponentModel.Description("The data could not be copied to/from USB drive. Try again.")]
        GenericIOError,

        /// <summary>
        /// NotSupportedSimulationMode is 27, the last of the run from 20. The value 28 already
        /// belongs to NoEnoughSpaceForUpdate, so this run cannot grow by even one member without
        /// creating an alias.
        /// </summary>
        [System.ComponentModel.Description("Upload support package not supported. You are using simulated suite.")]
        NotSupportedSimulationMode,

        /// <summary>
        /// ChangePriorityStateUnsatisfied is fixed at 30. ChangePriorityCanNotFindSubstitute
        /// follows as 31, and no member has the value 29.
        /// </summary>
        [System.ComponentModel.Description("Change priority state unsatisfied")]
        ChangePriorityStateUnsatisfied = 30,

        /// <summary>
        /// ChangePriorityCanNotFindSubstitute is 31.
        /// </summary>
        [System.ComponentModel.Description("Change priority can not find substitute")]
        ChangePriorityCanNotFindSubstitute,

        /// <summary>
        /// The explicit 32 on PlateDefinitionNotFound equals the value it would get implicitly
        /// after 31, so the initializer changes nothing now. It does keep the value at 32 if
        /// members above it are added or removed. A new run starts here and reaches 39 at
        /// EjectRejectedNoFreeSlots.
        /// </summary>
        [System.ComponentModel.Description("There is no RALSATRA Nanoplate labware file found for the loaded plate. \\n\\nContact your local administrator to synchronize the labware files or restart the instrument to download the latest labware files from the Software Suite.")]
        PlateDefinitionNotFound = 32,

        /// <summary>
        /// DrawerFull is 33.
        /// </summary>
        [System.ComponentModel.Description("The required plate recovery task cannot be performed because there is no free plate slot available in the tray. Remove at least one plate from the drawer and close it.")]
        DrawerFull,

        /// <summary>
        /// ExpiredPlate is 34. PlateExpired = 20139, PlateIsExpired = 20144 and PlateBarcodeExpired
        /// = 20131 are separate values with near-identical meaning in their names.
        /// </summary>
        [System.ComponentModel.Description("Expired plate")]
        ExpiredPlate,

        /// <summary>
        /// EjectRetractRejectedDrawerBusy is 35. Its text is identical to that of
        /// EjectRejectedDrawerBooked = 37, so the description alone cannot be mapped back to a
        /// single code.
        /// </summary>
        [System.ComponentModel.Description("The drawer is currently in use. Try opening/closing the drawer later.")]
        EjectRetractRejectedDrawerBusy,

        /// <summary>
        /// RetractRejectedWrongPlatePosition is 36.
        /// </summary>
        [System.ComponentModel.Description("Retract rejected, wrong plate position")]
        RetractRejectedWrongPlatePosition,

        /// <summary>
        /// EjectRejectedDrawerBooked is 37, and it shares its text with code 35. DrawerIsBooked =
        /// 20024 is yet another value.
        /// </summary>
        [System.ComponentModel.Description("The drawer is currently in use. Try opening/closing the drawer later.")]
        EjectRejectedDrawerBooked,

        /// <summary>
        /// EjectRejectedAnotherDrawerEjected is 38. AnotherDrawerEjectionOngoingOrSucceed = 20001
        /// is distinct.
        /// </summary>
        [System.ComponentModel.Description("Only one tray can be ejected at a time. Close the previous tray before opening the next tray.")]
        EjectRejectedAnotherDrawerEjected,

        /// <summary>
        /// EjectRejectedNoFreeSlots is 39, the end of the run from 32. SensorGenericError is fixed
        /// at 40, so an extra member here would collide with it.
        /// </summary>
        [System.ComponentModel.Description("The tray cannot be ejected at this time because all slots in this tray contains a plate that is currently running.")]
        EjectRejectedNoFreeSlots,

        /// <summary>
        /// RunningPlateTaken is pinned to 700. PlateBarcodeIsEmpty, declared much later, starts at
        /// 701 and continues the 700s.
        /// </summary>
        [System.ComponentModel.Description("Run steps failed to complete because you removed the plate during a run. Add a new run step in the Software Suite or instrument to rerun the plate.")]
        RunningPlateTaken = 700,

        /// <summary>
        /// DrawerPushedNoActionAllowed is 706. DpcrRunStepIsEmpty is 704, and no member has the
        /// value 705.
        /// </summary>
        [System.ComponentModel.Description("Opening/closing of drawer was requested at a time where no opening/closing is possible. Retry once again.")]
        DrawerPushedNoActionAllowed = 706,

        /// <summary>
        /// AutoRetractWarning is 851, one above RejectedRequestRequiredModuleBusy = 850, which is
        /// declared much later in the enum.
        /// </summary>
        [System.ComponentModel.Description("Auto retract warning")]
        AutoRetractWarning = 851,



        //Hand Errors
        [System.ComponentModel.Description("Activated position for Hand gripper is out of range. Please contact RALSATRA Technical Services.")]
        HandActivatedPositionOutOfRange = 101,

        //PrimerRoller Errors
        [System.ComponentModel.Description("The plate type is not supported. Remove the plate from the instrument.")]
        PrimerRollerUnsupportedPlateType = 201,

        //Imager Errors
        [System.ComponentModel.Description("The imaging module do not support this plate type. Please contact RALSATRA Technical Services.")]
        ImagerUnsupportedPlateType = 401,

        /// <summary>
        /// PrimerRollerPositionOutOfRange is 202. It begins an explicit group, 202 to 205, for
        /// position, velocity, acceleration and waypoint. PrimingRollingFailedPositionOutOfRange
        /// and its siblings, numbered in the 20170s, are separate codes.
        /// </summary>
        [System.ComponentModel.Description("A movement position is out of range. Contact your local administrator to resolve the partitioning module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        PrimerRollerPositionOutOfRange = 202,

        /// <summary>
        /// PrimerRollerVelocityOutOfRange is 203. PrimingRollingFailedVelocityOutOfRange = 20175 is
        /// different.
        /// </summary>
        [System.ComponentModel.Description("A movement velocity is out of range. Contact your local administrator to resolve the partitioning module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        PrimerRollerVelocityOutOfRange = 203,

        /// <summary>
        /// PrimerRollerAccelerationOutOfRange is 204. PrimingRollingFailedAccelerationOutOfRange =
        /// 20172 is different.
        /// </summary>
        [System.ComponentModel.Description("A movement acceleration is out of range. Contact your local administrator to resolve the partitioning module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        PrimerRollerAccelerationOutOfRange = 204,

        /// <summary>
        /// PrimerRollerWaypointNotFound is 205. The value 206 belongs to PrimerRollerAborted,
        /// declared below among the last-step-failed members.
        /// </summary>
        [System.ComponentModel.Description("A movement waypoint cannot be found. Contact your local administrator to resolve the partitioning module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        PrimerRollerWaypointNotFound = 205,

        //Cycler Errors
        [System.ComponentModel.Description("The set temperature is out of range. Please contact RALSATRA Technical Services.")]
        CyclerTemperatureOutOfRange = 302,

        /// <summary>
        /// CyclerRampingSpeedOutOfRange is 303. CyclerTemperatureOutOfRange is 302,
        /// CyclerGenericError is 300, and no member has 301.
        /// </summary>
        [System.ComponentModel.Description("The set ramping speed is out of range. Please contact RALSATRA Technical Services.")]
        CyclerRampingSpeedOutOfRange = 303,

        /// <summary>
        /// CyclerEmptyTask is 304.
        /// </summary>
        [System.ComponentModel.Description("The set cycling profile contains empty steps. Please contact RALSATRA Technical Services.")]
        CyclerEmptyTask = 304,

        /// <summary>
        /// CyclerGradientArrayEmpty is 305.
        /// </summary>
        [System.ComponentModel.Description("The cycling gradient array is empty. Please contact RALSATRA Technical Services.")]
        CyclerGradientArrayEmpty = 305,

        /// <summary>
        /// CyclerGradientTemperatureOutOfRange is 306. The Cycler block then jumps to 310, leaving
        /// 307 to 309 without a member.
        /// </summary>
        [System.ComponentModel.Description("The cycling gradient temperatures are out of range. Please contact RALSATRA Technical Services.")]
        CyclerGradientTemperatureOutOfRange = 306,

        //Imager Errors
        [System.ComponentModel.Description("The selected imaging channels are not available. Remove the plate and change the imaging channels in the Software Suite or Instrument Software. \\n\\nPlease contact RALSATRA Technical Services for assistance if you want to upgrade your instrument.")]
        ImagerChannelNotAvailable = 402,

        /// <summary>
        /// ImagerGainOutOfRange is 403, following ImagerChannelNotAvailable = 402 in the same
        /// explicit group.
        /// </summary>
        [System.ComponentModel.Description("The set gain is out of range. Please contact RALSATRA Technical Services.")]
        ImagerGainOutOfRange = 403,

        /// <summary>
        /// ImagerExposureOutOfRange is 404.
        /// </summary>
        [System.ComponentModel.Description("The set exposure is out of range. Please contact RALSATRA Technical Services.")]
        ImagerExposureOutOfRange = 404,

        /// <summary>
        /// ImagerExposureNotSupported is 407 but is declared before ImagerEmptyTask = 405. Explicit
        /// values make declaration order irrelevant here; no member has 406.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Imager: exposure not supported")]
        ImagerExposureNotSupported = 407,

        /// <summary>
        /// ImagerGainNotSupported is 408.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Imager: gain not supported")]
        ImagerGainNotSupported = 408,

        /// <summary>
        /// ImagerSetBinningError is 409.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Imager: set binning error")]
        ImagerSetBinningError = 409,

        /// <summary>
        /// ImagerEmptyTask is 405. It is out of order on purpose only in the sense that its
        /// explicit value fixes it, whatever position it is declared in.
        /// </summary>
        [System.ComponentModel.Description("The imaging process contains empty steps. Please contact RALSATRA Technical Services.")]
        ImagerEmptyTask = 405,

        //ERROR STATE - LAST STEP FAILED;PRIMER ROLLER ERRORS
        [System.ComponentModel.Description("The remaining steps cannot be performed because the priming task is aborted. You can no longer use this plate.")]
        PrimerRollerAborted = 206,

        //ERROR STATE - LAST STEP FAILED;CYCLER ERRORS
        [System.ComponentModel.Description("This step failed to execute because the previous step is aborted. You can no longer use this plate.")]
        CyclerNotExecutedFormerRunStepFailed = 310,

        /// <summary>
        /// CyclerAborted is 311, one above CyclerNotExecutedFormerRunStepFailed = 310.
        /// LastCyclingStepFailed = 350 is a third Cycler code for a failed step and has a different
        /// value.
        /// </summary>
        [System.ComponentModel.Description("The remaining steps cannot be performed because the cycling task is aborted. Define a new thermocycling profile and imaging steps in the Software Suite or instrument to rerun this plate.\\n\\nPlease contact RALSATRA Technical Services if you require assitance regarding the aborted cycling process.")]
        CyclerAborted = 311,

        //ERROR STATE - LAST STEP FAILED;IMAGER ERRORS
        [System.ComponentModel.Description("This imaging task failed to execute because the cycling step for this plate is aborted during a previous run. You can no longer use this plate.")]
        ImagerNotExecutedFormerRunStepFailed = 410,

        /// <summary>
        /// ImagerAborted is 411, paired with ImagerNotExecutedFormerRunStepFailed = 410.
        /// LastImagingStepFailed is 450.
        /// </summary>
        [System.ComponentModel.Description("The remaining steps cannot be performed because the imaging step is aborted. Define a new imaging step in the Software Suite or instrument to rerun this plate.")]
        ImagerAborted = 411,

        //BarcodeScanner Errors
        [System.ComponentModel.Description("The barcode reader cannot read the plate barcode or the barcode is wrong. Check if the barcode is damaged and retry scanning the plate. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        HandBarcodeGenericError = 120,

        /// <summary>
        /// BarcodeNotDetected follows HandBarcodeGenericError = 120 and is 121. These barcode and
        /// seal codes sit in the hundred that also holds Hand-prefixed members, while
        /// BarcodeScannerInitError is 129.
        /// </summary>
        [System.ComponentModel.Description("The plate barcode cannot be read.\\n\\nCheck if the plate barcode is damaged or if the plate is incorrectly placed on the tray slot.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        BarcodeNotDetected,

        /// <summary>
        /// TopSealNotDetected is 122, closing the implicit run from 120.
        /// </summary>
        [System.ComponentModel.Description("The system cannot detect the top seal of the plate.\\n\\nEnsure that the top seal is placed properly on the plate.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        TopSealNotDetected,

        //Cycler Errors
        [System.ComponentModel.Description("A critical error is detected in the thermocycler module. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        CyclerEnablingError = 320,

        /// <summary>
        /// CyclerDisablingError is 321, following CyclerEnablingError = 320. Both have the same
        /// text as CyclerGenericError = 300, so three codes show one message.
        /// </summary>
        [System.ComponentModel.Description("A critical error is detected in the thermocycler module. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        CyclerDisablingError,

        /// <summary>
        /// CyclerStartingRampSoakError is 322.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Cycler: StartingRampSoak error")]
        CyclerStartingRampSoakError,

        /// <summary>
        /// CyclerStoppingRampSoakError is 323.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Cycler: StoppingRampSoak error")]
        CyclerStoppingRampSoakError,

        /// <summary>
        /// CyclerSetTemperatureError is 324. TCModuleSetTemperatureFailed = 20214 is a separate
        /// value.
        /// </summary>
        [System.ComponentModel.Description("The specified temperature is incorrect.\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        CyclerSetTemperatureError,

        /// <summary>
        /// CyclerGetCurrentTemperatureError is 325.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Cycler: GetCurrentTemperature error")]
        CyclerGetCurrentTemperatureError,

        /// <summary>
        /// CyclerMaintenanceError is 326, the end of the run from 320. CyclerRestarted is fixed at
        /// 330, so 327 to 329 have no member.
        /// </summary>
        [System.ComponentModel.Description("This task cannot be performed due to a maintenance error.")]
        CyclerMaintenanceError,

        /// <summary>
        /// CyclerRestarted is 330 and starts a run to 332. Its text matches CyclerSensorError = 340
        /// word for word; CyclerGenericError differs slightly, using "is detected" instead of "has
        /// been detected".
        /// </summary>
        [System.ComponentModel.Description("A critical error has been detected in the thermocycler module. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        CyclerRestarted = 330,

        /// <summary>
        /// CyclerRampSoakStatusError is 331.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Cycler: RampSoakStatus error")]
        CyclerRampSoakStatusError,

        /// <summary>
        /// CyclerGetTargetTemperatureError is 332.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Cycler: GetTargetTemperature error")]
        CyclerGetTargetTemperatureError,

        //Imager Errors
        [System.ComponentModel.Description("A capture error occurred in the imaging module. Please contact RALSATRA Technical Services.")]
        ImagerTimeOut = 420,

        /// <summary>
        /// ImagerPreviewError is 422. ImagerTimeOut is 420, and neither 421 nor 423 has a member.
        /// </summary>
        [System.ComponentModel.Description("A preview error occurred in the imaging module. Please contact RALSATRA Technical Services.")]
        ImagerPreviewError = 422,

        /// <summary>
        /// ImagerPowerLEDError is 424. ImagerLightSourceError = 20079 is a separate code.
        /// </summary>
        [System.ComponentModel.Description("A defect was detected in the Imaging Module (LED power error). Please contact RALSATRA Technical Service.")]
        ImagerPowerLEDError = 424,

        /// <summary>
        /// ImagerCalculateAutoExposure is 430. It is the last Imager code before the image-transfer
        /// values in the 480s and 490s.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Imager: calculate auto-exposure error")]
        ImagerCalculateAutoExposure = 430,

        //Plate transfer - Error handling
        [System.ComponentModel.Description("Due to a technical issue images could not be transferred to the Suite. Please set up an additional imaging step and re-image the plate to get the images.")]
        GenericImageTransferError = 490,

        /// <summary>
        /// NotifyImageTransferStartedFailed is pinned to 491, and ImageTransferFailed follows
        /// implicitly as 492. The next value, 493, is already taken by
        /// ImageTransfer_NotificationFailed, so inserting a member after ImageTransferFailed would
        /// duplicate 493.
        /// </summary>
        [System.ComponentModel.Description("Notify image transfer started failed")]
        NotifyImageTransferStartedFailed = 491,

        /// <summary>
        /// ImageTransferFailed is 492. With GenericImageTransferError = 490 it lies between
        /// ImageTransferError = 489 and ImageTransferEnd = 496.
        /// </summary>
        [System.ComponentModel.Description("Due to missing communication images could not be transferred to the Suite. Please check your Suite connection. Images will be transferred automatically, once connection is successfully re-established. If the images were not transferred to your Suite please re-image the plate.")]
        ImageTransferFailed,

        //Drawer Errors
        [System.ComponentModel.Description("No Reference - Drawer: set plates error")]
        DrawerSetPlatesError = 630,

        /// <summary>
        /// DrawerLedIndicatorError is 631, one past DrawerSetPlatesError = 630.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Drawer: Led indicator error")]
        DrawerLedIndicatorError,

        /// <summary>
        /// ClearTrayError is 632, closing the run from 630. The next Drawer value, 640, is
        /// DrawerSensorError.
        /// </summary>
        [System.ComponentModel.Description("The trays are currently in error state. Close all trays and clear faults.")]
        ClearTrayError,

        //Sensor Errors
        [System.ComponentModel.Description("No Reference - Hand: sensor error")]
        HandSensorError = 140,

        /// <summary>
        /// PrimerRollerSensorError is 240. The 240 group runs 240 to 244, in parallel with Hand at
        /// 140, Cycler at 340 and Drawer at 640.
        /// </summary>
        [System.ComponentModel.Description("No Reference - PrimerRoller: sensor error")]
        PrimerRollerSensorError = 240,

        /// <summary>
        /// CyclerSensorError is 340. Its text is identical to that of CyclerRestarted = 330.
        /// </summary>
        [System.ComponentModel.Description("A critical error has been detected in the thermocycler module. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        CyclerSensorError = 340,

        /// <summary>
        /// DrawerSensorError is 640.
        /// </summary>
        [System.ComponentModel.Description("The drawer detected a sensor issue. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        DrawerSensorError = 640,

        /// <summary>
        /// HandInvalidSensorType is 141. Here the second slot of each sensor group is the
        /// invalid-type code, unlike InvalidSensorType = 42.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: invalid sensor type")]
        HandInvalidSensorType = 141,

        /// <summary>
        /// PrimerRollerInvalidSensorType is 241.
        /// </summary>
        [System.ComponentModel.Description("No Reference - PrimerRoller: invalid sensor type")]
        PrimerRollerInvalidSensorType = 241,

        /// <summary>
        /// CyclerInvalidSensorType is 341.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Cycler: invalid sensor type")]
        CyclerInvalidSensorType = 341,

        /// <summary>
        /// DrawerInvalidSensorType is 641.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Drawer: invalid sensor type")]
        DrawerInvalidSensorType = 641,

        /// <summary>
        /// HandUnavailableSensor is 142.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: sensor not available")]
        HandUnavailableSensor = 142,

        /// <summary>
        /// PrimerRollerUnavailableSensor is 242.
        /// </summary>
        [System.ComponentModel.Description("No Reference - PrimerRoller: sensor not available")]
        PrimerRollerUnavailableSensor = 242,

        /// <summary>
        /// CyclerUnavailableSensor is 342.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Cycler: sensor not available")]
        CyclerUnavailableSensor = 342,

        /// <summary>
        /// DrawerUnavailableSensor is 642.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Drawer: sensor not available")]
        DrawerUnavailableSensor = 642,

        /// <summary>
        /// HandPlateNotDetected is 143. The 43 slot of each sensor group is "plate not detected",
        /// so 143, 243, 343 and 643 form a set.
        /// </summary>
        [System.ComponentModel.Description("The plate is not gripped properly. Contact your local administrator to resolve the gripper module error.  Clear error to start recovery. Then, start a plate run to check. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        HandPlateNotDetected = 143,

        /// <summary>
        /// PrimerRollerPlateNotDetected is 243. PtPlateNotDetectedByPrimer = 20180 is a separate
        /// value.
        /// </summary>
        [System.ComponentModel.Description("The plate is not loaded into the partitioning module properly. Contact your local administrator to resolve the module error. Clear error to start the recovery task. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        PrimerRollerPlateNotDetected = 243,

        /// <summary>
        /// CyclerPlateNotDetected is 343.
        /// </summary>
        [System.ComponentModel.Description("The plate is not loaded into the thermocycling module properly. Contact your local administrator to resolve the module error. Clear error to start the recovery task. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        CyclerPlateNotDetected = 343,

        /// <summary>
        /// DrawerPlateNotDetected is 643. Its text is a single short sentence, unlike the other
        /// three members of the 43 set.
        /// </summary>
        [System.ComponentModel.Description("There is no plate loaded in the drawer.")]
        DrawerPlateNotDetected = 643,

        /// <summary>
        /// HandPlateStillDetected is 144.
        /// </summary>
        [System.ComponentModel.Description("The plate is not unloaded properly. Contact your local administrator to resolve the gripper module error. Clear error to start recovery. Then, start a plate run to check. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        HandPlateStillDetected = 144,

        /// <summary>
        /// PrimerRollerPlateStillDetected is 244. PtPlateStillDetectedByPrimer = 20181 is distinct.
        /// </summary>
        [System.ComponentModel.Description("The used plate is not unloaded properly. Contact your local administrator to resolve the partitioning module error. Clear error to start the recovery task. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        PrimerRollerPlateStillDetected = 244,

        /// <summary>
        /// CyclerPlateStillDetected is 344.
        /// </summary>
        [System.ComponentModel.Description("The used plate is not unloaded properly. Contact your local administrator to resolve the thermocycling module error. Clear error to start the recovery task. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        CyclerPlateStillDetected = 344,

        /// <summary>
        /// DrawerPlateStillDetected is 644, the last of the per-module sensor groups.
        /// </summary>
        [System.ComponentModel.Description("The gripper was not able to grip the plate from the drawer. If applicable, allow other plates to finish the run.\\n\\nContact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        DrawerPlateStillDetected = 644,

        /// <summary>
        /// LastPrimingStepFailed is 250, a separate value from PrimerRollerAborted = 206. The trio
        /// 250, 350, 450 repeats the last two digits 50 across the PrimerRoller, Cycler and Imager
        /// hundreds.
        /// </summary>
        [System.ComponentModel.Description("You can no longer use this plate because the priming step has been aborted for this plate during a previous run.")]
        LastPrimingStepFailed = 250,

        /// <summary>
        /// LastCyclingStepFailed is 350.
        /// </summary>
        [System.ComponentModel.Description("The thermocycling step for this plate is aborted during a previous run. Remove the plate from the instrument. Define a new thermocycling profile and imaging steps in the Software Suite or instrument to rerun this plate.\\n\\nPlease contact RALSATRA Technical Services if you require assistance regarding the aborted cycling process.")]
        LastCyclingStepFailed = 350,

        /// <summary>
        /// LastImagingStepFailed is 450.
        /// </summary>
        [System.ComponentModel.Description("This task failed to execute because the imaging process for this plate is aborted during a previous run.\\n\\nDefine a new imaging step in the Software Suite or instrument to rerun this plate.")]
        LastImagingStepFailed = 450,

        /// <summary>
        /// RequiredModuleFaulted is 95, one past the implicit run that ends at RunSequenceError =
        /// 94. PreProcessingError, further down, takes 99.
        /// </summary>
        [System.ComponentModel.Description("Required module currently on faulted state")]
        RequiredModuleFaulted = 95,

        //Hand Errors
        [System.ComponentModel.Description("The gripper module was not able to home properly. Contact your local administrator to resolve the gripper module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        HandHomingError = 160,

        //PrimerRoller Errors
        [System.ComponentModel.Description("The partitioning module was not able to home properly. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        PrimerRollerHomingError = 260,

        //Cycler Errors
        [System.ComponentModel.Description("The thermocycling module was not able to home properly. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        CyclerHomingError = 360,

        //Imager Errors
        [System.ComponentModel.Description("The imaging module was not able to home properly. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        ImagerHomingError = 460,

        //Drawer Errors
        [System.ComponentModel.Description("The drawer cannot perform the homing sequence. Close all trays and clear faults.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        DrawerHomingError = 660,

        /// <summary>
        /// PrimerRollerHomingRollerError is 262. PrimerRollerHomingError is 260, and no member has
        /// 261.
        /// </summary>
        [System.ComponentModel.Description("No Reference - PrimerRoller: homing roller error")]
        PrimerRollerHomingRollerError = 262,

        /// <summary>
        /// PrimerRollerHomingFillerError is 263.
        /// </summary>
        [System.ComponentModel.Description("No Reference - PrimerRoller: homing filler error")]
        PrimerRollerHomingFillerError = 263,

        /// <summary>
        /// PrimerRollerHomingClamperError is 264. Together with 262 and 263 it matches the roller,
        /// filler and clamper errors at 272 to 274, ten higher.
        /// </summary>
        [System.ComponentModel.Description("No Reference - PrimerRoller: homing clamper error")]
        PrimerRollerHomingClamperError = 264,

        /// <summary>
        /// ImagerFilterChangerHomingError is 461, one above ImagerHomingError = 460.
        /// ImagerFIlterChangerMovingError = 471 mirrors it ten higher.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Imager: channel homing error")]
        ImagerFilterChangerHomingError = 461,

        //Hand Errors
        [System.ComponentModel.Description("The gripper module cannot move properly. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        HandMovingError = 170,

        //PrimerRoller Errors
        [System.ComponentModel.Description("No Reference - PrimerRoller: moving error")]
        PrimerRollerMovingError = 270,

        //Imager Errors
        [System.ComponentModel.Description("A movement error occurred in the imaging module. Please contact RALSATRA Technical Services.")]
        ImagerMovingError = 470,

        //Drawer Errors
        [System.ComponentModel.Description("The drawer cannot perform a movement as planned. Close all trays and clear faults.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        DrawerMovingError = 670,

        /// <summary>
        /// HandXaxisError is 171, which starts the explicit axis codes 171 to 173 under
        /// HandMovingError = 170.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: X-axis error")]
        HandXaxisError = 171,

        /// <summary>
        /// HandYaxisError is 172.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: Y-axis error")]
        HandYaxisError = 172,

        /// <summary>
        /// HandZaxisError is 173. No member has 174; HandClamperError is 175.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: Z-axis error")]
        HandZaxisError = 173,

        //Hand Errors
        [System.ComponentModel.Description("The gripper module detected an error while gripping. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        HandClamperError = 175,

        /// <summary>
        /// HandNoTargetPosition is 176.
        /// </summary>
        [System.ComponentModel.Description("There is no target position specified for the planned movement. Please contact RALSATRA Technical Services.")]
        HandNoTargetPosition = 176,

        /// <summary>
        /// HandBadTeaching is 177. TeachingPlateNotFound and TeachingConfigError are at 800 and
        /// 801.
        /// </summary>
        [System.ComponentModel.Description("Insufficient teaching detected.\\n\\nPlease contact RALSATRA Technical Services.")]
        HandBadTeaching = 177,

        /// <summary>
        /// AllDrawerFaulted is 178, inside the hundred that holds Hand-prefixed members, even
        /// though its name refers to drawers.
        /// </summary>
        [System.ComponentModel.Description("The required plate recovery task cannot be performed because drawer(s) faulted. Please clear error from drawer(s).")]
        AllDrawerFaulted = 178,

        //PrimerRoller Errors
        [System.ComponentModel.Description("The partitioning module was not able to partition the plate properly. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        PrimerRollerRollerError = 272,

        /// <summary>
        /// PrimerRollerFillerError is 273, next to PrimerRollerRollerError = 272.
        /// </summary>
        [System.ComponentModel.Description("The partitioning module was not able to fill the plate partitions properly. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        PrimerRollerFillerError = 273,

        /// <summary>
        /// PrimerRollerClamperError is 274. PrimerRollerModuleClampFault = 20162 is a separate
        /// value.
        /// </summary>
        [System.ComponentModel.Description("The partitioning module was not able to clamp the plate properly. Contact your local administrator to resolve the module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        PrimerRollerClamperError = 274,

        /// <summary>
        /// PrimerRollerPressureInterrupted is 275. PrimerRollerModuleRollingInterruptFault = 20170
        /// is distinct.
        /// </summary>
        [System.ComponentModel.Description("During priming or rolling pressure was lost. Clear error and perform a run.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        PrimerRollerPressureInterrupted = 275,

        /// <summary>
        /// ExchangePrimerRollerPartError is 281, one above PrimerRollerFollowingError = 280. It is
        /// the highest PrimerRoller-area value apart from PrimerRollerInitError = 299.
        /// </summary>
        [System.ComponentModel.Description("During exchange of rubber roller part in Primer module error occur.")]
        ExchangePrimerRollerPartError = 281,

        //Cycler Errors
        [System.ComponentModel.Description("An issue is detected with the clamping unit. Contact your local administrator to resolve the thermocycling module error.  \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        CyclerClamperMovingError = 373,

        //Imager Errors
        [System.ComponentModel.Description("A channel error occurred in the imaging module. Please contact RALSATRA Technical Services.")]
        ImagerFIlterChangerMovingError = 471,

        //Drawer Errors
        [System.ComponentModel.Description("The drawer cannot eject or retract at this time. Close all trays and clear faults.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        DrawerEjectRetractError = 675,

        /// <summary>
        /// DrawerExcessiveManualPushRequest follows DrawerEjectRetractError = 675 and is 676.
        /// DrawerFollowingError = 680 is the next Drawer value.
        /// </summary>
        [System.ComponentModel.Description("The sensor detected drawer movement failure. Clear the error and perform a run.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        DrawerExcessiveManualPushRequest,

        /// <summary>
        /// HandFollowingError is 180, matching FollowingError = 80 within the Hand hundred.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: following error")]
        HandFollowingError = 180,

        /// <summary>
        /// PrimerRollerFollowingError is 280.
        /// </summary>
        [System.ComponentModel.Description("No Reference - PrimerRoller: following error")]
        PrimerRollerFollowingError = 280,

        /// <summary>
        /// CyclerFollowingError is 380.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Cycler: following error")]
        CyclerFollowingError = 380,

        /// <summary>
        /// ImagerFollowingError is 480. The image-transfer values begin at 489.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Imager: following error")]
        ImagerFollowingError = 480,

        /// <summary>
        /// DrawerFollowingError is 680.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Drawer: following error")]
        DrawerFollowingError = 680,

        /// <summary>
        /// HandClearFaultsError is 191 and starts a run to HandSkippedError = 194. HandInitError is
        /// 199, so the run has room for four more members before colliding.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: clear faults error")]
        HandClearFaultsError = 191,

        /// <summary>
        /// HandTemperatureWarning is 192.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: temperature warning")]
        HandTemperatureWarning,

        /// <summary>
        /// HandTemperatureError is 193.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: temperature error")]
        HandTemperatureError,

        /// <summary>
        /// HandSkippedError is 194.
        /// </summary>
        [System.ComponentModel.Description("A motor movement cannot be performed at this time. Contact your local administrator to resolve the gripper module error. \\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        HandSkippedError,

        /// <summary>
        /// PlateBarcodeIsEmpty is 701, right after RunningPlateTaken = 700, which is declared much
        /// earlier. It starts a run to 703.
        /// </summary>
        [System.ComponentModel.Description("Plate barcode does not exist.")]
        PlateBarcodeIsEmpty = 701,

        /// <summary>
        /// PlateNameIsEmpty is 702. PlateCreateNameEmpty = 20136 is a separate code.
        /// </summary>
        [System.ComponentModel.Description("The plate name is not defined.")]
        PlateNameIsEmpty,

        /// <summary>
        /// PlateDescriptionIsEmpty is 703.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Plate Description is empty")]
        PlateDescriptionIsEmpty,

        /// <summary>
        /// The explicit 704 on DpcrRunStepIsEmpty equals its implicit value after 703. It keeps the
        /// value at 704 if the run above it changes.
        /// </summary>
        [System.ComponentModel.Description("There are no dPCR parameters defined.")]
        DpcrRunStepIsEmpty = 704,

        /// <summary>
        /// BarcodeNotFound is 710 and starts the longest implicit run in the 700s, ending at
        /// PlateBarcodeHasMultipleDefinition = 721.
        /// </summary>
        [System.ComponentModel.Description("The barcode cannot be assigned. Verify if the barcode you entered is correct.")]
        BarcodeNotFound = 710,

        /// <summary>
        /// SuiteConnectivityProblem is 711. The 950s hold the more specific connection codes, such
        /// as SuiteServerNotFound = 952.
        /// </summary>
        [System.ComponentModel.Description("A connectivity issue is detected between the instrument and the Software Suite. Check your network connection settings.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SuiteConnectivityProblem,

        /// <summary>
        /// PlateStatusDrafted is 712.
        /// </summary>
        [System.ComponentModel.Description("This plate cannot be assigned to an existing experiment because some parameters are not defined.\\n\\nRemove the plate and complete its plate definition in the Software Suite.")]
        PlateStatusDrafted,

        /// <summary>
        /// SuiteValidationFailed is 713.
        /// </summary>
        [System.ComponentModel.Description("The plate cannot be saved because some parameter settings is not applicable to the Suite parameter range. Check your settings and/or contact your local administrator for assistance.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SuiteValidationFailed,

        /// <summary>
        /// SaveConfigurationFailed is 714. CannotSaveConfigFile = 20013 is distinct.
        /// </summary>
        [System.ComponentModel.Description("The configuration failed to save. Please try again.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SaveConfigurationFailed,

        /// <summary>
        /// ApplyNewConfigurationFailed is 715. ApplyLanConfigFailed = 20002 is distinct.
        /// </summary>
        [System.ComponentModel.Description("The new configuration settings failed to apply. Please try again.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        ApplyNewConfigurationFailed,

        /// <summary>
        /// ConnectAccessPointFailed is 716.
        /// </summary>
        [System.ComponentModel.Description("Unable to connect to access point.")]
        ConnectAccessPointFailed,

        /// <summary>
        /// DisconnectAccessPointFailed is 717.
        /// </summary>
        [System.ComponentModel.Description("Unable to disconnect from access point.")]
        DisconnectAccessPointFailed,

        /// <summary>
        /// GetAccessPointStatusFailed is 718.
        /// </summary>
        [System.ComponentModel.Description("Unable to get access point status.")]
        GetAccessPointStatusFailed,

        /// <summary>
        /// GetHostNameFailed is 719.
        /// </summary>
        [System.ComponentModel.Description("Unable to get instrument hostname.")]
        GetHostNameFailed,

        /// <summary>
        /// SetHostNameFailed is 720.
        /// </summary>
        [System.ComponentModel.Description("Unable to set instrument hostname.")]
        SetHostNameFailed,

        /// <summary>
        /// PlateBarcodeHasMultipleDefinition is 721. The next member is pinned to 722, so adding
        /// one more member here would give a second 722. MultiplePlateDefinition = 20107 is a
        /// different value.
        /// </summary>
        [System.ComponentModel.Description("Plate Barcode has multiple plate definition")]
        PlateBarcodeHasMultipleDefinition,

        /// <summary>
        /// PlateLockRequestDeniedByCsw is 722. The lock codes PlateAlreadyOwned to
        /// PlateHasSynchronizeTasks sit separately at 1101 to 1103.
        /// </summary>
        [System.ComponentModel.Description("The plate is currently locked by QIAcuity Suite as imaging data from previous plate/imaging run are being processed.\\n Wait at least for 10-min and re-start plate/imaging run again.\\n\\nIf the issue persists, contact RALSATRA Technical Support.")]
        PlateLockRequestDeniedByCsw = 722,

        /// <summary>
        /// RestartFailed is fixed at 750 and has no implicit followers.
        /// </summary>
        [System.ComponentModel.Description("The restart of instrument failed. Power off the instrument and power on again.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        RestartFailed = 750,

        //Teaching Errors
        [System.ComponentModel.Description("The teaching plate cannot be found.")]
        TeachingPlateNotFound = 800,

        /// <summary>
        /// TeachingConfigError is 801, one past TeachingPlateNotFound = 800. The run continues to
        /// 803.
        /// </summary>
        [System.ComponentModel.Description("The teaching contains an invalid configuration.")]
        TeachingConfigError,

        /// <summary>
        /// RejectedAnotherHandCalibrationInProgress is 802.
        /// </summary>
        [System.ComponentModel.Description("Rejected another hand calibration in progress")]
        RejectedAnotherHandCalibrationInProgress,

        /// <summary>
        /// RejectedSaveHandCalibrationNotComplete is 803. The next member is pinned to 806, so 804
        /// and 805 have no member.
        /// </summary>
        [System.ComponentModel.Description("Rejected save hand calibration not complete")]
        RejectedSaveHandCalibrationNotComplete,

        /// <summary>
        /// RejectedAnotherPrimingZCalibrationInProgress is 806 and starts a run that reaches 814 at
        /// RejectedServicingRequestWrongState.
        /// </summary>
        [System.ComponentModel.Description("Rejected another priming Z calibration in progress")]
        RejectedAnotherPrimingZCalibrationInProgress = 806,

        /// <summary>
        /// RejectedSavePrimingZCalibrationNotComplete is 807.
        /// </summary>
        [System.ComponentModel.Description("Rejected save priming Z calibration not complete")]
        RejectedSavePrimingZCalibrationNotComplete,

        /// <summary>
        /// RejectedCalibrationRequestWrongState is 808.
        /// </summary>
        [System.ComponentModel.Description("Rejected calibration request, wrong state")]
        RejectedCalibrationRequestWrongState,

        /// <summary>
        /// RejectedAnotherImagerCalibrationInProgress is 809. The next member,
        /// PlateNotFoundInDrawer, takes 810.
        /// </summary>
        [System.ComponentModel.Description("Rejected another imager calibration in progress")]
        RejectedAnotherImagerCalibrationInProgress,

        //Feature Code
        [System.ComponentModel.Description("Plate not found in drawer")]
        PlateNotFoundInDrawer,

        /// <summary>
        /// CyclerMaintenanceTimeOut is 811. CyclerMaintenanceError is 326.
        /// </summary>
        [System.ComponentModel.Description("Cycler calibration timeout")]
        CyclerMaintenanceTimeOut,

        /// <summary>
        /// RejectedAnotherCyclerCalibrationInProgress is 812.
        /// </summary>
        [System.ComponentModel.Description("Rejected another cycler calibration in progress")]
        RejectedAnotherCyclerCalibrationInProgress,

        /// <summary>
        /// RejectedAnotherCyclerServicingInProgress is 813.
        /// </summary>
        [System.ComponentModel.Description("Rejected another cycler servicing in progress")]
        RejectedAnotherCyclerServicingInProgress,

        /// <summary>
        /// RejectedServicingRequestWrongState is 814, the last of the run from 806.
        /// </summary>
        [System.ComponentModel.Description("Rejected servicing request, wrong state")]
        RejectedServicingRequestWrongState,

        /// <summary>
        /// RejectedRequestRequiredModuleBusy is fixed at 850, directly below AutoRetractWarning =
        /// 851, which is declared much earlier in the enum.
        /// </summary>
        [System.ComponentModel.Description("Rejected request, required module busy")]
        RejectedRequestRequiredModuleBusy = 850,

        //Firmware updater codes
        [System.ComponentModel.Description("The FW version installed on this instrument is not compatible with the SW version.")]
        FwVersionNotCompatible = 900,

        /// <summary>
        /// ExpectedFwVersionBinaryNotFound is 901, following FwVersionNotCompatible = 900. The run
        /// reaches 906.
        /// </summary>
        [System.ComponentModel.Description("The expected FW version binary could not be found.")]
        ExpectedFwVersionBinaryNotFound,

        /// <summary>
        /// FwVersionUpdateFailed is 902.
        /// </summary>
        [System.ComponentModel.Description("The FW version failed to update. Please contact RALSATRA Technical Services.")]
        FwVersionUpdateFailed,

        /// <summary>
        /// DeviceHasMoreThanOneFWFilePattern is 903.
        /// </summary>
        [System.ComponentModel.Description("Device has more than one fw file pattern.")]
        DeviceHasMoreThanOneFWFilePattern,

        /// <summary>
        /// CompatibleFwVersionNotFound is 904.
        /// </summary>
        [System.ComponentModel.Description("The compatible FW Version for the device is not found.")]
        CompatibleFwVersionNotFound,

        /// <summary>
        /// FwIntegrityCheckFailed is 905. FirmwareFailedVerifyIntegrity = 20050 is distinct.
        /// </summary>
        [System.ComponentModel.Description("The integrity check for FW file is failed.")]
        FwIntegrityCheckFailed,

        /// <summary>
        /// FwHwCompatibilityFailed is 906, the last firmware code.
        /// </summary>
        [System.ComponentModel.Description("The version of hardware components failed to update. This instrument is not compatible with the software version being installed. Please contact RALSATRA Technical Services.")]
        FwHwCompatibilityFailed,

        /// <summary>
        /// InvalidToken is 949. The members after it continue implicitly from 950 to 957.
        /// AuthServerInvalidToken = 12005 is a different code with a similar name.
        /// </summary>
        [System.ComponentModel.Description("Problem with authentication. Try to reboot instrument.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        InvalidToken = 949,

        //Suite Status Code
        [System.ComponentModel.Description("Problem with reaching port 8687. Contact your local IT department to ensure that port 8687 is open on Software Suite computer.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SuitePortUnreachable,

        /// <summary>
        /// SuiteConfigurationInvalid is 951, one past SuitePortUnreachable = 950.
        /// </summary>
        [System.ComponentModel.Description("A connectivity issue is detected between the instrument and the Software Suite. Check your network connection settings or your Suite configuration.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SuiteConfigurationInvalid,

        /// <summary>
        /// SuiteServerNotFound is 952.
        /// </summary>
        [System.ComponentModel.Description("The Software Suite cannot be reached at this time. Check your network connection settings or your Suite configuration.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SuiteServerNotFound,

        /// <summary>
        /// SuiteServerRequireProxy is 953. ProxyAuthenticationRequired = 20179 is distinct.
        /// </summary>
        [System.ComponentModel.Description("The Software Suite requires a proxy access. Contact your local IT department to ensure that the network and port settings are applied as instructed in the user manual.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SuiteServerRequireProxy,

        /// <summary>
        /// SuiteServerRequireProxyAuthentication is 954.
        /// </summary>
        [System.ComponentModel.Description("The defined proxy server requires proxy authentication. Contact your local IT department to ensure that the proxy settings are correct.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SuiteServerRequireProxyAuthentication,

        /// <summary>
        /// SuiteIncompatibleVersion is 955. IncompatibleSoftwareVersions is 957.
        /// </summary>
        [System.ComponentModel.Description("The version of Suite Software you're going to connect is not compatible with the version of software installed on the instrument. Update appropriate software and connect again.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SuiteIncompatibleVersion,

        /// <summary>
        /// AuthorizationServerDown is 956. AuthServerConnFailed = 12001 is a separate code.
        /// </summary>
        [System.ComponentModel.Description("Service responsible for authentication cannot be reached right now. Wait 1 minute before the next login attempt. If the problem still exists, restart the instrument when there is no ongoing run. If the problem still exists, please contact RALSATRA Technical Services.")]
        AuthorizationServerDown,

        /// <summary>
        /// IncompatibleSoftwareVersions is 957, the end of the run from 949. Values 958 to 994 have
        /// no member.
        /// </summary>
        [System.ComponentModel.Description("Current versions of Software Suite and Control Software are not compatible.\\n\\nContact your administrator to update Software Suite or Control Software. After update is finished Instrument needs to be restarted.\\n\\nUntil software versions are compatible, plates cannot be processed.")]
        IncompatibleSoftwareVersions,

        /// <summary>
        /// SuiteServerWrongAddress is pinned to 995, and the four members after it take 996 to 999.
        /// SuiteUrlIncorrect = 20202 is distinct.
        /// </summary>
        [System.ComponentModel.Description("The Software Suite cannot be reached at this address. Change your Suite address.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SuiteServerWrongAddress = 995,

        /// <summary>
        /// SuiteServerWrongCertificate is 996.
        /// </summary>
        [System.ComponentModel.Description("Secure connection to Software Suite cannot be established due to mismatch in certificates.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        SuiteServerWrongCertificate,

        /// <summary>
        /// LabwareSynchronizationFailed is 997.
        /// </summary>
        [System.ComponentModel.Description("Labware failed to download. Check your network connection to Software Suite and try again.")]
        LabwareSynchronizationFailed,

        /// <summary>
        /// DownloadCertificateProblem is 998.
        /// </summary>
        [System.ComponentModel.Description("Download certificate failed. Contact your local IT department to ensure that port (by default: 8080) is open on Software Suite computer.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        DownloadCertificateProblem,

        /// <summary>
        /// This member is 999, the last implicit value before SuiteApiNotImplemented jumps to 1100.
        /// Appending another member here would give 1000, which is currently free.
        /// </summary>
        [System.ComponentModel.Description("Connectivity issue is detected between the instrument and the Software Suite. Contact your local IT department to ensure that correct ports (by default: 8080 and 44321) are open on Software Suite computer.\\n\\nIf the problem still exists, please contact RALSATRA Technical Services.")]
        NorvoLioConnectivityProblem,

        //Suite Api codes
        [System.ComponentModel.Description("Suite API not implemented")]
        SuiteApiNotImplemented = 1100,

        //lock
        [System.ComponentModel.Description("Lock already own")]
        PlateAlreadyOwned,

        //lock
        [System.ComponentModel.Description("The plate already registered in another instrument")]
        PlateHasLockedByAnother,

        //lock
        [System.ComponentModel.Description("Plate lock rejected. The plate currently synchronizing pending task to suite.")]
        PlateHasSynchronizeTasks,

        /// <summary>
        /// RejectedAnotherFillCalibrationInProgress is pinned to 1804 and starts a run to 1811. No
        /// member has a value from 1104 to 1803.
        /// </summary>
        [System.ComponentModel.Description("Rejected another fill calibration in progress")]
        RejectedAnotherFillCalibrationInProgress = 1804,

        /// <summary>
        /// RejectedSaveFillCalibrationNotComplete is 1805.
        /// </summary>
        [System.ComponentModel.Description("Rejected save fill calibration not complete")]
        RejectedSaveFillCalibrationNotComplete,

        /// <summary>
        /// RejectedFillCalibrationNotRunning is 1806.
        /// </summary>
        [System.ComponentModel.Description("Rejected fill calibration not yet running")]
        RejectedFillCalibrationNotRunning,

        /// <summary>
        /// RejectedFillServicingNotRunning is 1807.
        /// </summary>
        [System.ComponentModel.Description("Rejected fill servicing not yet running")]
        RejectedFillServicingNotRunning,

        /// <summary>
        /// RejectedAnotherRollCalibrationInProgress is 1808.
        /// </summary>
        [System.ComponentModel.Description("Rejected another roll calibration in progress")]
        RejectedAnotherRollCalibrationInProgress,

        /// <summary>
        /// RejectedRollCalibrationNotRunning is 1809.
        /// </summary>
        [System.ComponentModel.Description("Rejected roll calibration not yet running")]
        RejectedRollCalibrationNotRunning,

        /// <summary>
        /// RejectedSaveRollCalibrationNotComplete is 1810.
        /// </summary>
        [System.ComponentModel.Description("Rejected save roll calibration not complete")]
        RejectedSaveRollCalibrationNotComplete,

        /// <summary>
        /// RejectedAnotherExchangeRollerProcessInProgress is 1811, the end of the run.
        /// </summary>
        [System.ComponentModel.Description("Rejected another exchange roll calibration in progress")]
        RejectedAnotherExchangeRollerProcessInProgress,

        /// <summary>
        /// ResetCounterError is fixed at 10001, above the API block at 8000 that is declared after
        /// it.
        /// </summary>
        [System.ComponentModel.Description("Reset module counter error")]
        ResetCounterError = 10001,

        //Module maintenance API codes
        [System.ComponentModel.Description("Clear module fault error")]
        ClearModuleFaultError = 11001,

        //API codes
        [System.ComponentModel.Description("Generic API error")]
        GenericApiError = 8000,

        /// <summary>
        /// WrongState is 8001, following GenericApiError = 8000. The run continues to
        /// UnsuccessfulSuiteRequest = 8004.
        /// </summary>
        [System.ComponentModel.Description("Wrong state")]
        WrongState,

        /// <summary>
        /// InvalidModuleStateTransition is 8002.
        /// </summary>
        [System.ComponentModel.Description("Invalid module state transition")]
        InvalidModuleStateTransition,

        /// <summary>
        /// UnableToSwitchToServiceStatePlateIsRunning is 8003.
        /// </summary>
        [System.ComponentModel.Description("Unable to switch to service state, there is a plate running.\\n\\nPlease wait until the running process is complete or abort the current running process.")]
        UnableToSwitchToServiceStatePlateIsRunning,

        /// <summary>
        /// UnsuccessfulSuiteRequest is 8004. The member after it has an explicit initializer, so
        /// the run ends here.
        /// </summary>
        [System.ComponentModel.Description("Suite API request parameter not satisfied.")]
        UnsuccessfulSuiteRequest,
        /// <summary>
        /// UnhandledException is -9000, the only member below zero. A check such as code &gt; Ok
        /// therefore excludes it, while code != Ok includes it.
        /// </summary>
        [System.ComponentModel.Description("Unhandled exception")]
        UnhandledException = -9000,

        //Authorization codes:
        [System.ComponentModel.Description("Unable to connect authorization server")]
        AuthServerConnFailed = 12001,
        /// <summary>
        /// AuthServerInvalidCredential is 12002. Each authorization member carries its own explicit
        /// value, so this group does not renumber when reordered.
        /// </summary>
        [System.ComponentModel.Description("Invalid authorization server credentials")]
        AuthServerInvalidCredential = 12002,
        /// <summary>
        /// InvalidCredentials is 12003.
        /// </summary>
        [System.ComponentModel.Description("Login or/and password are incorrect")]
        InvalidCredentials = 12003,
        /// <summary>
        /// AccountLockedDown is 12004.
        /// </summary>
        [System.ComponentModel.Description("Your account is locked")]
        AccountLockedDown = 12004,
        /// <summary>
        /// AuthServerInvalidToken is 12005.
        /// </summary>
        [System.ComponentModel.Description("Invalid or nonexistent token. Please login.")]
        AuthServerInvalidToken = 12005,
        /// <summary>
        /// SessionStillActive is 12006.
        /// </summary>
        [System.ComponentModel.Description("Session still active")]
        SessionStillActive = 12006,
        /// <summary>
        /// AccessNotAllowed is 12007.
        /// </summary>
        [System.ComponentModel.Description("Not allowed access the module. Insufficient access level")]
        AccessNotAllowed = 12007,
        /// <summary>
        /// EjectOperationRequireLogin is 12008. Its text ends with a trailing space. NotLoggedIn =
        /// 20119 is a separate code.
        /// </summary>
        [System.ComponentModel.Description("Please login to eject ")]
        EjectOperationRequireLogin = 12008,
        /// <summary>
        /// PasswordNotMatch is 12009.
        /// </summary>
        [System.ComponentModel.Description("Provided password not match with stored password")]
        PasswordNotMatch = 12009,

        /// <summary>
        /// AuthUserNotFound is 12010.
        /// </summary>
        [System.ComponentModel.Description("User not found")]
        AuthUserNotFound = 12010,

        /// <summary>
        /// UMSubmitFailed is 12011.
        /// </summary>
        [System.ComponentModel.Description("Data submit failed")]
        UMSubmitFailed = 12011,
        /// <summary>
        /// AdministratorPasswordRequired is 12012, the last authorization value.
        /// </summary>
        [System.ComponentModel.Description("Administrator password required")]
        AdministratorPasswordRequired = 12012,

        //Transport lock
        [System.ComponentModel.Description("Transport lock generic error")]
        TransportLockGenericError = 12300,

        /// <summary>
        /// GenericTaskError is 12400. Together with TransportLockGenericError = 12300 it stands
        /// alone in its hundred.
        /// </summary>
        [System.ComponentModel.Description("Generic task error")]
        GenericTaskError = 12400,

        // Names callers use that meant "no error": the same code as Ok.
        [System.ComponentModel.Description("None")]
        OK = Ok,
        /// <summary>
        /// Success is the constant 0. A switch cannot have separate case labels for Ok and Success,
        /// because the compiler treats them as the same value and reports a duplicate label. When
        /// the value is 0, Enum.ToString may return any of the six names.
        /// </summary>
        [System.ComponentModel.Description("None")]
        Success = Ok,
        /// <summary>
        /// Code0_Ok is 0 as well. Each alias carries its own "None" description, so looking the
        /// attribute up by any of the six names yields the same text.
        /// </summary>
        [System.ComponentModel.Description("None")]
        Code0_Ok = Ok,
        /// <summary>
        /// NoError is 0. A case-insensitive Enum.Parse of "ok" can match either OK or Ok; the
        /// result is the same only because both are 0.
        /// </summary>
        [System.ComponentModel.Description("None")]
        NoError = Ok,
        /// <summary>
        /// None is 0, the sixth name for success. Its name happens to equal the description text
        /// shared by all six.
        /// </summary>
        [System.ComponentModel.Description("None")]
        None = Ok,

        // Further codes callers use. PreProcessing*/PCRProcessing*/ImageTransfer* Error..End bound the hand and primer roller,
        // cycler and image-transfer codes that 027 reads as ranges.
        [System.ComponentModel.Description("Action cannot be completed")]
        ActionCannotBeCompleted = 20000,

        /// <summary>
        /// AnotherDrawerEjectionOngoingOrSucceed is 20001. From ActionCannotBeCompleted = 20000
        /// onward, every member has an explicit value, so reordering this list renumbers nothing.
        /// EjectRejectedAnotherDrawerEjected = 38 is a distinct code.
        /// </summary>
        [System.ComponentModel.Description("Another drawer ejection ongoing or succeed")]
        AnotherDrawerEjectionOngoingOrSucceed = 20001,

        /// <summary>
        /// ApplyLanConfigFailed is 20002.
        /// </summary>
        [System.ComponentModel.Description("Apply lan config failed")]
        ApplyLanConfigFailed = 20002,

        /// <summary>
        /// AuditTrailPlateMovementFailedToStart is 20003.
        /// </summary>
        [System.ComponentModel.Description("Audit trail plate movement failed to start")]
        AuditTrailPlateMovementFailedToStart = 20003,

        /// <summary>
        /// AutoSealTopSealErrorPlateNotSealed is 20004. TopSealNotDetected = 122 is a separate
        /// value.
        /// </summary>
        [System.ComponentModel.Description("Auto seal top seal error plate not sealed")]
        AutoSealTopSealErrorPlateNotSealed = 20004,

        /// <summary>
        /// BarcodeScanFailure is 20005. BarcodeNotDetected is 121.
        /// </summary>
        [System.ComponentModel.Description("Barcode scan failure")]
        BarcodeScanFailure = 20005,

        /// <summary>
        /// BarcodeScannerModuleFaulted is 20006. BarcodeScannerInitError is 129.
        /// </summary>
        [System.ComponentModel.Description("Barcode scanner module faulted")]
        BarcodeScannerModuleFaulted = 20006,

        /// <summary>
        /// CalibrationCommandNotFound is 20007.
        /// </summary>
        [System.ComponentModel.Description("Calibration command not found")]
        CalibrationCommandNotFound = 20007,

        /// <summary>
        /// CalibrationCommandNotSuccessful is 20008.
        /// </summary>
        [System.ComponentModel.Description("Calibration command not successful")]
        CalibrationCommandNotSuccessful = 20008,

        /// <summary>
        /// CameraExposureOutOfRange is 20009. ImagerExposureOutOfRange = 404 and
        /// ImagingFailedExposureOutOfRange = 20087 are two more values for a similarly named
        /// condition.
        /// </summary>
        [System.ComponentModel.Description("Camera exposure out of range")]
        CameraExposureOutOfRange = 20009,

        /// <summary>
        /// CameraGainOutOfRange is 20010. ImagerGainOutOfRange is 403.
        /// </summary>
        [System.ComponentModel.Description("Camera gain out of range")]
        CameraGainOutOfRange = 20010,

        /// <summary>
        /// CameraLowLevelIssue is 20011.
        /// </summary>
        [System.ComponentModel.Description("Camera low level issue")]
        CameraLowLevelIssue = 20011,

        /// <summary>
        /// CannotRunUiCommandWhenRunningProtocol is 20012.
        /// </summary>
        [System.ComponentModel.Description("Cannot run ui command when running protocol")]
        CannotRunUiCommandWhenRunningProtocol = 20012,

        /// <summary>
        /// CannotSaveConfigFile is 20013.
        /// </summary>
        [System.ComponentModel.Description("Cannot save config file")]
        CannotSaveConfigFile = 20013,

        /// <summary>
        /// ClientRequestUnauthorized is 20014.
        /// </summary>
        [System.ComponentModel.Description("Client request unauthorized")]
        ClientRequestUnauthorized = 20014,

        /// <summary>
        /// CloudServiceIsNotConnected is 20015.
        /// </summary>
        [System.ComponentModel.Description("Cloud service is not connected")]
        CloudServiceIsNotConnected = 20015,

        /// <summary>
        /// CommandAlreadyBooked is 20016.
        /// </summary>
        [System.ComponentModel.Description("Command already booked")]
        CommandAlreadyBooked = 20016,

        /// <summary>
        /// CommandIsNotPermitted is 20017.
        /// </summary>
        [System.ComponentModel.Description("Command is not permitted")]
        CommandIsNotPermitted = 20017,

        /// <summary>
        /// DeviceReportsError is 20018.
        /// </summary>
        [System.ComponentModel.Description("Device reports error")]
        DeviceReportsError = 20018,

        /// <summary>
        /// DiskFull is 20019. It is distinct from DiscNotEnoughSpace = 21 and from
        /// NotEnoughDiskSpace = 20118.
        /// </summary>
        [System.ComponentModel.Description("Disk full")]
        DiskFull = 20019,

        [System.ComponentModel.Description("Drawer could not be retracted due to high plate on top")]
        DrawerCouldNotBeRetractedDueToHighPlateOnTop = 20020,

        /// <summary>
        /// DrawerDriverError is 20021.
        /// </summary>
        [System.ComponentModel.Description("Drawer driver error")]
        DrawerDriverError = 20021,

        [System.ComponentModel.Description("Drawer has plate error")]
        DrawerHasPlateError = 20022,

        /// <summary>
        /// DrawerInitializationError is 20023. DrawerInitError is 699.
        /// </summary>
        [System.ComponentModel.Description("Drawer initialization error")]
        DrawerInitializationError = 20023,

        [System.ComponentModel.Description("Drawer is booked")]
        DrawerIsBooked = 20024,

        /// <summary>
        /// DrawerIsBusy is 20025. EjectRetractRejectedDrawerBusy is 35.
        /// </summary>
        [System.ComponentModel.Description("Drawer is busy")]
        DrawerIsBusy = 20025,

        [System.ComponentModel.Description("Drawer is faulty")]
        DrawerIsFaulty = 20026,

        [System.ComponentModel.Description("Drawer module configuration not found")]
        DrawerModuleConfigurationNotFound = 20027,

        /// <summary>
        /// DrawerModuleError is 20028. DrawerGenericError is 600.
        /// </summary>
        [System.ComponentModel.Description("Drawer module error")]
        DrawerModuleError = 20028,

        [System.ComponentModel.Description("Drawer module faulted")]
        DrawerModuleFaulted = 20029,

        [System.ComponentModel.Description("Drawer module operation failed plate not detected in drawer slot")]
        DrawerModuleOperationFailedPlateNotDetectedInDrawerSlot = 20030,

        [System.ComponentModel.Description("Drawer module slot plate not retrieved")]
        DrawerModuleSlotPlateNotRetrieved = 20031,

        [System.ComponentModel.Description("Drawer not closed error")]
        DrawerNotClosedError = 20032,

        /// <summary>
        /// DrawerNotInitialized is 20033.
        /// </summary>
        [System.ComponentModel.Description("Drawer not initialized")]
        DrawerNotInitialized = 20033,

        [System.ComponentModel.Description("Drawer operation locked")]
        DrawerOperationLocked = 20034,

        /// <summary>
        /// DrawerPushedOutManually is 20035. DrawerExcessiveManualPushRequest = 676 and
        /// DrawerPushedNoActionAllowed = 706 are separate codes.
        /// </summary>
        [System.ComponentModel.Description("Drawer pushed out manually")]
        DrawerPushedOutManually = 20035,

        [System.ComponentModel.Description("Drawer slot position invalid")]
        DrawerSlotPositionInvalid = 20036,

        [System.ComponentModel.Description("Duplicate calibration command")]
        DuplicateCalibrationCommand = 20037,

        [System.ComponentModel.Description("Duplicate roll calibration command")]
        DuplicateRollCalibrationCommand = 20038,

        [System.ComponentModel.Description("Enum motor timeout")]
        EnumMotorTimeout = 20039,

        /// <summary>
        /// Err_ImagingTaskFailedToTransfer is 20040. It lies outside the 489 to 496 band that holds
        /// the other image-transfer codes.
        /// </summary>
        [System.ComponentModel.Description("Err imaging task failed to transfer")]
        Err_ImagingTaskFailedToTransfer = 20040,

        /// <summary>
        /// Err_ImagingTaskFailedToTransferAndExpectToRetry is 20041, also outside that band.
        /// </summary>
        [System.ComponentModel.Description("Err imaging task failed to transfer and expect to retry")]
        Err_ImagingTaskFailedToTransferAndExpectToRetry = 20041,

        [System.ComponentModel.Description("Error when saving logs from the thermocycling")]
        ErrorWhenSavingLogsFromTheThermocycling = 20042,

        [System.ComponentModel.Description("Experiment not completed")]
        ExperimentNotCompleted = 20043,

        [System.ComponentModel.Description("Failed to assign barcode to plate")]
        FailedToAssignBarcodeToPlate = 20044,

        [System.ComponentModel.Description("Failed to assign custom barcode to plate")]
        FailedToAssignCustomBarcodeToPlate = 20045,

        [System.ComponentModel.Description("Failed to connect with device")]
        FailedToConnectWithDevice = 20046,

        [System.ComponentModel.Description("Failed to detect plate")]
        FailedToDetectPlate = 20047,

        [System.ComponentModel.Description("Failed to move plate from drawer")]
        FailedToMovePlateFromDrawer = 20048,

        [System.ComponentModel.Description("Failed to open barcodes file")]
        FailedToOpenBarcodesFile = 20049,

        [System.ComponentModel.Description("Firmware failed verify integrity")]
        FirmwareFailedVerifyIntegrity = 20050,

        [System.ComponentModel.Description("Firmware timeout on SDK callback")]
        FirmwareTimeoutOnSDKCallback = 20051,

        /// <summary>
        /// General is 20052 and GeneralError is 20053: two names with two different values.
        /// </summary>
        [System.ComponentModel.Description("General")]
        General = 20052,

        [System.ComponentModel.Description("General error")]
        GeneralError = 20053,

        [System.ComponentModel.Description("Hand gripper error")]
        HandGripperError = 20054,

        /// <summary>
        /// HandGripperHomeError is 20055. HandHomeError = 20056, HandHomingFailed = 20057 and
        /// HandHomingError = 160 are three further distinct values.
        /// </summary>
        [System.ComponentModel.Description("Hand gripper home error")]
        HandGripperHomeError = 20055,

        [System.ComponentModel.Description("Hand home error")]
        HandHomeError = 20056,

        [System.ComponentModel.Description("Hand homing failed")]
        HandHomingFailed = 20057,

        /// <summary>
        /// HandInitializeError is 20058. HandInitError is 199.
        /// </summary>
        [System.ComponentModel.Description("Hand initialize error")]
        HandInitializeError = 20058,

        [System.ComponentModel.Description("Hand module faulted")]
        HandModuleFaulted = 20059,

        [System.ComponentModel.Description("Hand module in use")]
        HandModuleInUse = 20060,

        [System.ComponentModel.Description("Hand moving fault")]
        HandMovingFault = 20061,

        [System.ComponentModel.Description("Hand not initialized")]
        HandNotInitialized = 20062,

        [System.ComponentModel.Description("Hand plate picking error")]
        HandPlatePickingError = 20063,

        [System.ComponentModel.Description("Hand plate placing error")]
        HandPlatePlacingError = 20064,

        [System.ComponentModel.Description("Hand state move plate failed reached skid without finding plate")]
        HandStateMovePlateFailedReachedSkidWithoutFindingPlate = 20065,

        [System.ComponentModel.Description("Hand unexpected plate detected")]
        HandUnexpectedPlateDetected = 20066,

        [System.ComponentModel.Description("Hardware error")]
        HardwareError = 20067,

        [System.ComponentModel.Description("Homing axis required")]
        HomingAxisRequired = 20068,

        [System.ComponentModel.Description("Http base code from software suite")]
        HttpBaseCodeFromSoftwareSuite = 20069,

        [System.ComponentModel.Description("Http response has error specific code")]
        HttpResponseHasErrorSpecificCode = 20070,

        [System.ComponentModel.Description("Image capture failed")]
        ImageCaptureFailed = 20071,

        /// <summary>
        /// ImageControllerCalibrationCommandNotcreateYet is 20072. The next member in declaration
        /// order has a value below 500, and no member has a value from 20073 to 20077.
        /// </summary>
        [System.ComponentModel.Description("Image controller calibration command notcreate yet")]
        ImageControllerCalibrationCommandNotcreateYet = 20072,

        /// <summary>
        /// ImageTransferEnd is 496, placed in the Imager hundred rather than in this list. Together
        /// with ImageTransferError = 489, it brackets 490 to 495: GenericImageTransferError,
        /// NotifyImageTransferStartedFailed, ImageTransferFailed and the three ImageTransfer_
        /// members below.
        /// </summary>
        [System.ComponentModel.Description("Image transfer end")]
        ImageTransferEnd = 496,

        /// <summary>
        /// ImageTransferError is 489, the lowest value in the band that ends at 496.
        /// ImagerFollowingError = 480 lies below it.
        /// </summary>
        [System.ComponentModel.Description("Image transfer error")]
        ImageTransferError = 489,

        /// <summary>
        /// ImageTransfer_NotificationFailed is 493, directly after the implicit ImageTransferFailed
        /// = 492.
        /// </summary>
        [System.ComponentModel.Description("Image transfer notification failed")]
        ImageTransfer_NotificationFailed = 493,

        /// <summary>
        /// ImageTransfer_ProcessFailed is 494.
        /// </summary>
        [System.ComponentModel.Description("Image transfer process failed")]
        ImageTransfer_ProcessFailed = 494,

        /// <summary>
        /// ImageTransfer_UnknownError is 495, one below ImageTransferEnd. After this member the
        /// list returns to 20078.
        /// </summary>
        [System.ComponentModel.Description("Image transfer unknown error")]
        ImageTransfer_UnknownError = 495,

        /// <summary>
        /// ImagerCalibrationCommandNotFound is 20078, resuming the 20000s after the five-value gap.
        /// </summary>
        [System.ComponentModel.Description("Imager calibration command not found")]
        ImagerCalibrationCommandNotFound = 20078,

        [System.ComponentModel.Description("Imager light source error")]
        ImagerLightSourceError = 20079,

        [System.ComponentModel.Description("Imager module error")]
        ImagerModuleError = 20080,

        /// <summary>
        /// ImagerModuleFaulted is 20081. ImagerGenericError is 400.
        /// </summary>
        [System.ComponentModel.Description("Imager module faulted")]
        ImagerModuleFaulted = 20081,

        [System.ComponentModel.Description("Imager not initialized")]
        ImagerNotInitialized = 20082,

        [System.ComponentModel.Description("Imager service calibration active")]
        ImagerServiceCalibrationActive = 20083,

        [System.ComponentModel.Description("Imager set filter error")]
        ImagerSetFilterError = 20084,

        [System.ComponentModel.Description("Imager startup error")]
        ImagerStartupError = 20085,

        [System.ComponentModel.Description("Imaging failed")]
        ImagingFailed = 20086,

        [System.ComponentModel.Description("Imaging failed exposure out of range")]
        ImagingFailedExposureOutOfRange = 20087,

        [System.ComponentModel.Description("Imaging failed gain out of range")]
        ImagingFailedGainOutOfRange = 20088,

        [System.ComponentModel.Description("Imaging failed imaging filter not supported")]
        ImagingFailedImagingFilterNotSupported = 20089,

        [System.ComponentModel.Description("Imaging failed invalid profile")]
        ImagingFailedInvalidProfile = 20090,

        [System.ComponentModel.Description("Imaging failed reference filter not supported")]
        ImagingFailedReferenceFilterNotSupported = 20091,

        [System.ComponentModel.Description("Imaging task aborted")]
        ImagingTaskAborted = 20092,

        [System.ComponentModel.Description("Imaging task exception occurred")]
        ImagingTaskExceptionOccurred = 20093,

        [System.ComponentModel.Description("Internal server error")]
        InternalServerError = 20094,

        /// <summary>
        /// Internal_Service_Error_933 has the value 20095. The number in its name and text is not
        /// its value.
        /// </summary>
        [System.ComponentModel.Description("Internal service error 933")]
        Internal_Service_Error_933 = 20095,

        [System.ComponentModel.Description("Invalid argument")]
        InvalidArgument = 20096,

        [System.ComponentModel.Description("Invalid response from software suite")]
        InvalidResponseFromSoftwareSuite = 20097,

        [System.ComponentModel.Description("Microplate reference not found")]
        MicroplateReferenceNotFound = 20098,

        /// <summary>
        /// MitavikApiError is 20099.
        /// </summary>
        [System.ComponentModel.Description("Mitavik api error")]
        MitavikApiError = 20099,

        [System.ComponentModel.Description("Module booked")]
        ModuleBooked = 20100,

        [System.ComponentModel.Description("Module homing failure")]
        ModuleHomingFailure = 20101,

        [System.ComponentModel.Description("Module initialization failed")]
        ModuleInitializationFailed = 20102,

        [System.ComponentModel.Description("Module operation failed plate not retrieved")]
        ModuleOperationFailedPlateNotRetrieved = 20103,

        [System.ComponentModel.Description("Module operation failed plate still on hand")]
        ModuleOperationFailedPlateStillOnHand = 20104,

        [System.ComponentModel.Description("Module operation failed plate stuck")]
        ModuleOperationFailedPlateStuck = 20105,

        [System.ComponentModel.Description("Move plate destination not available")]
        MovePlateDestinationNotAvailable = 20106,

        [System.ComponentModel.Description("Multiple plate definition")]
        MultiplePlateDefinition = 20107,

        /// <summary>
        /// NO_SLOT_AVAILABLE_FOR_PLATE is 20108. DrawerFull = 33 and EjectRejectedNoFreeSlots = 39
        /// are separate codes.
        /// </summary>
        [System.ComponentModel.Description("No slot available for plate")]
        NO_SLOT_AVAILABLE_FOR_PLATE = 20108,

        [System.ComponentModel.Description("Network configuration error")]
        NetworkConfigurationError = 20109,

        [System.ComponentModel.Description("Network configuration save error")]
        NetworkConfigurationSaveError = 20110,

        [System.ComponentModel.Description("No logs from date range")]
        NoLogsFromDateRange = 20111,

        [System.ComponentModel.Description("No module with given name")]
        NoModuleWithGivenName = 20112,

        [System.ComponentModel.Description("No plates present for priority change")]
        NoPlatesPresentForPriorityChange = 20113,

        [System.ComponentModel.Description("No removable disk found")]
        NoRemovableDiskFound = 20114,

        [System.ComponentModel.Description("No valid removable disk was found")]
        NoValidRemovableDiskWasFound = 20115,

        [System.ComponentModel.Description("Not acceptable api miss match")]
        NotAcceptable_ApiMissMatch = 20116,

        [System.ComponentModel.Description("Not allowed when hardware running")]
        NotAllowedWhenHardwareRunning = 20117,

        [System.ComponentModel.Description("Not enough disk space")]
        NotEnoughDiskSpace = 20118,

        [System.ComponentModel.Description("Not logged in")]
        NotLoggedIn = 20119,

        /// <summary>
        /// NotSourceDrawerFoundPlateNotStored is 20120. The next two members take values in the
        /// 200s and 300s, so 20121 and 20122 have no member.
        /// </summary>
        [System.ComponentModel.Description("Not source drawer found plate not stored")]
        NotSourceDrawerFoundPlateNotStored = 20120,

        /// <summary>
        /// PCRProcessingEnd is 398. With PCRProcessingError = 298, it brackets 299 to 397, a band
        /// that holds every Cycler code from CyclerGenericError = 300 up to CyclerFollowingError =
        /// 380.
        /// </summary>
        [System.ComponentModel.Description("PCR processing end")]
        PCRProcessingEnd = 398,

        /// <summary>
        /// PCRProcessingError is 298. That is one above PreProcessingEnd = 297, so the
        /// pre-processing band and the PCR band do not share a value.
        /// </summary>
        [System.ComponentModel.Description("PCR processing error")]
        PCRProcessingError = 298,

        /// <summary>
        /// PCRProcessingFailed is 20123, returning to the 20000s. It does not fall inside the band
        /// bracketed by PCRProcessingError and PCRProcessingEnd.
        /// </summary>
        [System.ComponentModel.Description("PCR processing failed")]
        PCRProcessingFailed = 20123,

        [System.ComponentModel.Description("Package download timeout")]
        PackageDownloadTimeout = 20124,

        [System.ComponentModel.Description("Plasma cleaner Channel1 error")]
        PlasmaCleanerChannel1Error = 20125,

        [System.ComponentModel.Description("Plasma cleaner Channel2 error")]
        PlasmaCleanerChannel2Error = 20126,

        [System.ComponentModel.Description("Plasma cleaner Channel3 error")]
        PlasmaCleanerChannel3Error = 20127,

        [System.ComponentModel.Description("Plasma cleaner Channel4 error")]
        PlasmaCleanerChannel4Error = 20128,

        [System.ComponentModel.Description("Plate aborted by user")]
        PlateAbortedByUser = 20129,

        [System.ComponentModel.Description("Plate already removed from instrument")]
        PlateAlreadyRemovedFromInstrument = 20130,

        [System.ComponentModel.Description("Plate barcode expired")]
        PlateBarcodeExpired = 20131,

        [System.ComponentModel.Description("Plate create barcode empty")]
        PlateCreateBarcodeEmpty = 20132,

        [System.ComponentModel.Description("Plate create cannot edit")]
        PlateCreateCannotEdit = 20133,

        [System.ComponentModel.Description("Plate create duplicate")]
        PlateCreateDuplicate = 20134,

        [System.ComponentModel.Description("Plate create name duplicate")]
        PlateCreateNameDuplicate = 20135,

        [System.ComponentModel.Description("Plate create name empty")]
        PlateCreateNameEmpty = 20136,

        [System.ComponentModel.Description("Plate create ref plate")]
        PlateCreateRefPlate = 20137,

        [System.ComponentModel.Description("Plate create run steps empty")]
        PlateCreateRunStepsEmpty = 20138,

        [System.ComponentModel.Description("Plate expired")]
        PlateExpired = 20139,

        [System.ComponentModel.Description("Plate failed to move")]
        PlateFailedToMove = 20140,

        [System.ComponentModel.Description("Plate from hand operation cancelled")]
        PlateFromHandOperationCancelled = 20141,

        [System.ComponentModel.Description("Plate gives no barcode for scanner")]
        PlateGivesNoBarcodeForScanner = 20142,

        [System.ComponentModel.Description("Plate is detected but read value is unknown")]
        PlateIsDetectedButReadValueIsUnknown = 20143,

        [System.ComponentModel.Description("Plate is expired")]
        PlateIsExpired = 20144,

        [System.ComponentModel.Description("Plate is not present")]
        PlateIsNotPresent = 20145,

        [System.ComponentModel.Description("Plate is not running")]
        PlateIsNotRunning = 20146,

        [System.ComponentModel.Description("Plate lock error")]
        PlateLockError = 20147,

        [System.ComponentModel.Description("Plate lock rejected has pending task")]
        PlateLockRejectedHasPendingTask = 20148,

        [System.ComponentModel.Description("Plate not found in module")]
        PlateNotFoundInModule = 20149,

        [System.ComponentModel.Description("Plate not present in module")]
        PlateNotPresentInModule = 20150,

        [System.ComponentModel.Description("Plate plate not ready for processing")]
        PlatePlateNotReadyForProcessing = 20151,

        [System.ComponentModel.Description("Plate processing interrupted")]
        PlateProcessingInterrupted = 20152,

        [System.ComponentModel.Description("Plate profile no row col defs")]
        PlateProfileNoRowColDefs = 20153,

        [System.ComponentModel.Description("Plate profile row col defs not properly set")]
        PlateProfileRowColDefsNotProperlySet = 20154,

        [System.ComponentModel.Description("Position limits exceeded")]
        PositionLimitsExceeded = 20155,

        /// <summary>
        /// PrePCRProcessingInterrupted is 20156. The next two members take low values, so 20157 and
        /// 20158 have no member.
        /// </summary>
        [System.ComponentModel.Description("Pre PCR processing interrupted")]
        PrePCRProcessingInterrupted = 20156,

        /// <summary>
        /// PreProcessingEnd is 297. With PreProcessingError = 99, it brackets 100 to 296. That band
        /// holds the codes from HandGenericError = 100 up to ExchangePrimerRollerPartError = 281.
        /// </summary>
        [System.ComponentModel.Description("Pre processing end")]
        PreProcessingEnd = 297,

        /// <summary>
        /// PreProcessingError is 99. It lies between RequiredModuleFaulted = 95 and
        /// HandGenericError = 100, so it sits just below the lowest Hand-prefixed value.
        /// </summary>
        [System.ComponentModel.Description("Pre processing error")]
        PreProcessingError = 99,

        /// <summary>
        /// PrimeAndRollAborted is 20159, resuming the 20000s. PrimerRollerAborted = 206 is a
        /// different code.
        /// </summary>
        [System.ComponentModel.Description("Prime and roll aborted")]
        PrimeAndRollAborted = 20159,

        [System.ComponentModel.Description("Primer filling motor skip failed")]
        PrimerFillingMotorSkipFailed = 20160,

        [System.ComponentModel.Description("Primer roller incorrect calibration type")]
        PrimerRollerIncorrectCalibrationType = 20161,

        [System.ComponentModel.Description("Primer roller module clamp fault")]
        PrimerRollerModuleClampFault = 20162,

        /// <summary>
        /// PrimerRollerModuleFaulted is 20163. PrimerRollerGenericError is 200.
        /// </summary>
        [System.ComponentModel.Description("Primer roller module faulted")]
        PrimerRollerModuleFaulted = 20163,

        [System.ComponentModel.Description("Primer roller module fill fault")]
        PrimerRollerModuleFillFault = 20164,

        [System.ComponentModel.Description("Primer roller module general fault")]
        PrimerRollerModuleGeneralFault = 20165,

        [System.ComponentModel.Description("Primer roller module initialize fault")]
        PrimerRollerModuleInitializeFault = 20166,

        [System.ComponentModel.Description("Primer roller module operation failed plate not retrieved")]
        PrimerRollerModuleOperationFailedPlateNotRetrieved = 20167,

        [System.ComponentModel.Description("Primer roller module operation failed plate still on stage")]
        PrimerRollerModuleOperationFailedPlateStillOnStage = 20168,

        [System.ComponentModel.Description("Primer roller module prepare to roll fault")]
        PrimerRollerModulePrepareToRollFault = 20169,

        [System.ComponentModel.Description("Primer roller module rolling interrupt fault")]
        PrimerRollerModuleRollingInterruptFault = 20170,

        /// <summary>
        /// PrimingRollingFailed is 20171. The five members after it spell out specific causes at
        /// 20172 to 20176.
        /// </summary>
        [System.ComponentModel.Description("Priming rolling failed")]
        PrimingRollingFailed = 20171,

        [System.ComponentModel.Description("Priming rolling failed acceleration out of range")]
        PrimingRollingFailedAccelerationOutOfRange = 20172,

        [System.ComponentModel.Description("Priming rolling failed invalid row col offset filling")]
        PrimingRollingFailedInvalidRowColOffsetFilling = 20173,

        [System.ComponentModel.Description("Priming rolling failed position out of range")]
        PrimingRollingFailedPositionOutOfRange = 20174,

        [System.ComponentModel.Description("Priming rolling failed velocity out of range")]
        PrimingRollingFailedVelocityOutOfRange = 20175,

        [System.ComponentModel.Description("Priming rolling failed velocity profile is not found")]
        PrimingRollingFailedVelocityProfileIsNotFound = 20176,

        [System.ComponentModel.Description("Process finished error")]
        ProcessFinishedError = 20177,

        [System.ComponentModel.Description("Profile optical filter not supported")]
        ProfileOpticalFilterNotSupported = 20178,

        /// <summary>
        /// ProxyAuthenticationRequired is 20179. SuiteServerRequireProxyAuthentication is 954.
        /// </summary>
        [System.ComponentModel.Description("Proxy authentication required")]
        ProxyAuthenticationRequired = 20179,

        [System.ComponentModel.Description("Pt plate not detected by primer")]
        PtPlateNotDetectedByPrimer = 20180,

        [System.ComponentModel.Description("Pt plate still detected by primer")]
        PtPlateStillDetectedByPrimer = 20181,

        [System.ComponentModel.Description("Re stocking status log in failed")]
        ReStockingStatus_LogInFailed = 20182,

        [System.ComponentModel.Description("Rejected because running task")]
        RejectedBecauseRunningTask = 20183,

        [System.ComponentModel.Description("Removable disk safely remove error")]
        RemovableDiskSafelyRemoveError = 20184,

        [System.ComponentModel.Description("Response code generic")]
        ResponseCodeGeneric = 20185,

        [System.ComponentModel.Description("Result rejected by ownership control")]
        ResultRejectedByOwnershipControl = 20186,

        [System.ComponentModel.Description("Roll calibration command not found")]
        RollCalibrationCommandNotFound = 20187,

        [System.ComponentModel.Description("Roll calibration command not successful")]
        RollCalibrationCommandNotSuccessful = 20188,

        /// <summary>
        /// RunningPlateRemovedFromDrawerError is 20189. RunningPlateTaken is 700.
        /// </summary>
        [System.ComponentModel.Description("Running plate removed from drawer error")]
        RunningPlateRemovedFromDrawerError = 20189,

        /// <summary>
        /// SUITE_CONNECTION_SETTING_ERROR is 20190. UserConnectionSettingsFailed is 20234.
        /// </summary>
        [System.ComponentModel.Description("Suite connection setting error")]
        SUITE_CONNECTION_SETTING_ERROR = 20190,

        [System.ComponentModel.Description("Save calibration file failed")]
        SaveCalibrationFileFailed = 20191,

        [System.ComponentModel.Description("Seal top seal error plate not sealed timed out")]
        SealTopSealErrorPlateNotSealedTimedOut = 20192,

        [System.ComponentModel.Description("Seal top seal not detected timed out")]
        SealTopSealNotDetectedTimedOut = 20193,

        [System.ComponentModel.Description("Sealer error")]
        SealerError = 20194,

        [System.ComponentModel.Description("Select no plate selected")]
        SelectNoPlateSelected = 20195,

        [System.ComponentModel.Description("Sequence error")]
        SequenceError = 20196,

        [System.ComponentModel.Description("Service test and calibration drawer faulted exception")]
        ServiceTestAndCalibrationDrawerFaultedException = 20197,

        /// <summary>
        /// SimulationModeFault is 20198. NotSupportedSimulationMode is 27.
        /// </summary>
        [System.ComponentModel.Description("Simulation mode fault")]
        SimulationModeFault = 20198,

        [System.ComponentModel.Description("Some plate are at other module")]
        SomePlateAreAtOtherModule = 20199,

        [System.ComponentModel.Description("Suite connector rejected support package")]
        SuiteConnectorRejectedSupportPackage = 20200,

        /// <summary>
        /// SuiteIsNotAvailable is 20201. SuiteServerNotFound is 952.
        /// </summary>
        [System.ComponentModel.Description("Suite is not available")]
        SuiteIsNotAvailable = 20201,

        [System.ComponentModel.Description("Suite url incorrect")]
        SuiteUrlIncorrect = 20202,

        [System.ComponentModel.Description("Svc generic hand error")]
        SvcGenericHandError = 20203,

        [System.ComponentModel.Description("Svc generic imager error")]
        SvcGenericImagerError = 20204,

        [System.ComponentModel.Description("Svc hand not ready")]
        SvcHandNotReady = 20205,

        [System.ComponentModel.Description("Svc invalid argument")]
        SvcInvalidArgument = 20206,

        /// <summary>
        /// TCAbortFailed is 20207, the first of the TC-prefixed codes from 20207 to 20215.
        /// CyclerAborted = 311 is distinct.
        /// </summary>
        [System.ComponentModel.Description("TC abort failed")]
        TCAbortFailed = 20207,

        [System.ComponentModel.Description("TC module cool down failed")]
        TCModuleCoolDownFailed = 20208,

        [System.ComponentModel.Description("TC module error")]
        TCModuleError = 20209,

        /// <summary>
        /// TCModuleFaulted is 20210. CyclerGenericError is 300.
        /// </summary>
        [System.ComponentModel.Description("TC module faulted")]
        TCModuleFaulted = 20210,

        [System.ComponentModel.Description("TC module heat up failed")]
        TCModuleHeatUpFailed = 20211,

        [System.ComponentModel.Description("TC module interrupted")]
        TCModuleInterrupted = 20212,

        [System.ComponentModel.Description("TC module plate stuck")]
        TCModulePlateStuck = 20213,

        /// <summary>
        /// TCModuleSetTemperatureFailed is 20214. CyclerSetTemperatureError is 324.
        /// </summary>
        [System.ComponentModel.Description("TC module set temperature failed")]
        TCModuleSetTemperatureFailed = 20214,

        [System.ComponentModel.Description("TC module unclamp failed")]
        TCModuleUnclampFailed = 20215,

        /// <summary>
        /// TaskAbortedInThermoCycling is 20216.
        /// </summary>
        [System.ComponentModel.Description("Task aborted in thermo cycling")]
        TaskAbortedInThermoCycling = 20216,

        [System.ComponentModel.Description("Temp controller operation failed plate not retrieved internal")]
        TempControllerOperationFailedPlateNotRetrievedInternal = 20217,

        [System.ComponentModel.Description("Temperature failed to reach target")]
        TemperatureFailedToReachTarget = 20218,

        [System.ComponentModel.Description("Temperature log data missing")]
        TemperatureLogDataMissing = 20219,

        [System.ComponentModel.Description("Thermo cycler module busy exception")]
        ThermoCyclerModuleBusyException = 20220,

        [System.ComponentModel.Description("Thermo cycler module not initialized exception")]
        ThermoCyclerModuleNotInitializedException = 20221,

        [System.ComponentModel.Description("Thermocycler crashed during thermal protocol event")]
        ThermocyclerCrashedDuringThermalProtocolEvent = 20222,

        /// <summary>
        /// ThermocyclingFailed is 20223. The five members after it give specific causes at 20224 to
        /// 20228, which parallel CyclerGradientArrayEmpty = 305 and CyclerTemperatureOutOfRange =
        /// 302 in the 300s.
        /// </summary>
        [System.ComponentModel.Description("Thermocycling failed")]
        ThermocyclingFailed = 20223,

        [System.ComponentModel.Description("Thermocycling failed empty temperatures")]
        ThermocyclingFailedEmptyTemperatures = 20224,

        [System.ComponentModel.Description("Thermocycling failed invalid profile")]
        ThermocyclingFailedInvalidProfile = 20225,

        [System.ComponentModel.Description("Thermocycling failed ramping speed out of range")]
        ThermocyclingFailedRampingSpeedOutOfRange = 20226,

        [System.ComponentModel.Description("Thermocycling failed temperature array out of range")]
        ThermocyclingFailedTemperatureArrayOutOfRange = 20227,

        /// <summary>
        /// ThermocyclingFailedTemperatureOutOfRange is 20228. CyclerTemperatureOutOfRange is 302.
        /// </summary>
        [System.ComponentModel.Description("Thermocycling failed temperature out of range")]
        ThermocyclingFailedTemperatureOutOfRange = 20228,

        [System.ComponentModel.Description("Unable to move plate into the imager")]
        UnableToMovePlateIntoTheImager = 20229,

        /// <summary>
        /// UnhandledModuleError is 20230. UnhandledException is -9000.
        /// </summary>
        [System.ComponentModel.Description("Unhandled module error")]
        UnhandledModuleError = 20230,

        /// <summary>
        /// Unknown is 20231 and UnknownError is 20232. They are different values, so code testing
        /// for one does not catch the other.
        /// </summary>
        [System.ComponentModel.Description("Unknown")]
        Unknown = 20231,

        [System.ComponentModel.Description("Unknown error")]
        UnknownError = 20232,

        /// <summary>
        /// UnknownSuiteHostException is 20233.
        /// </summary>
        [System.ComponentModel.Description("Unknown suite host exception")]
        UnknownSuiteHostException = 20233,

        [System.ComponentModel.Description("User connection settings failed")]
        UserConnectionSettingsFailed = 20234,

        /// <summary>
        /// UserIdIsNull is 20235.
        /// </summary>
        [System.ComponentModel.Description("User id is null")]
        UserIdIsNull = 20235,

        /// <summary>
        /// WrapperInternalError is 20236, the largest value in the enum. The smallest is
        /// UnhandledException at -9000.
        /// </summary>
        [System.ComponentModel.Description("Wrapper internal error")]
        WrapperInternalError = 20236,



    }
}
