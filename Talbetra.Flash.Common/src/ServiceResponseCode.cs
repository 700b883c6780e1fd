/*
 * Defines the numeric result codes that services report, each carrying a
 * System.ComponentModel.Description attribute with the text that describes it. Zero means success.
 * Most values from 100 to 699 sit in a band whose hundreds digit matches the module named in their
 * descriptions: 1 Hand, 2 PrimerRoller, 3 Cycler, 4 Imager, 6 Drawer. Other bands cover disk and
 * backup, plate and drawer requests, plate data and network configuration, calibration, firmware,
 * suite access, API state and authentication. Every member has an explicit value, so declaration
 * order carries no meaning and members of one band are spread through the list.
 */
namespace Talbetra.Flash.Common
{
    /// <summary>
    /// The underlying type is int because none is named, and every value here, from -9000 to
    /// 120091, fits in it; a cast from int can still produce numbers that no member names, and
    /// those have no Description to read.
    /// </summary>
    public enum ServiceResponseCode
    {
        /// <summary>
        /// Zero is the default for any unassigned variable of this type, so an uninitialized result
        /// reads as Ok; the description text for it is "None", not a success message.
        /// </summary>
        [System.ComponentModel.Description("None")]
        Ok = 0,
        /// <summary>
        /// Codes 1 to 3 sit below every other positive band, and their descriptions tie them to no
        /// single module.
        /// </summary>
        [System.ComponentModel.Description("Module Initialize Error")]
        ModuleInitError = 1,
        [System.ComponentModel.Description("FW Unexpected Reboot")]
        FwUnexpectedReboot = 2,
        [System.ComponentModel.Description("CSW Unexpected Shutdown")]
        CswUnexpectedShutdown = 3,
        /// <summary>
        /// Each module's generic error is the base of its band: Hand 100, PrimerRoller 200, Cycler
        /// 300, Imager 400, Drawer 600; no member uses the 500 band.
        /// </summary>
        [System.ComponentModel.Description("Hand: generic error")]
        HandGenericError = 100,
        [System.ComponentModel.Description("PrimerRoller: generic error")]
        PrimerRollerGenericError = 200,
        [System.ComponentModel.Description("Cycler: generic error")]
        CyclerGenericError = 300,
        [System.ComponentModel.Description("Imager: generic error")]
        ImagerGenericError = 400,
        [System.ComponentModel.Description("Drawer: generic error")]
        DrawerGenericError = 600,
        /// <summary>
        /// The unprefixed sensor codes 40 to 45 are not an exact template for the module sensor
        /// codes further down. Only 40 (sensor error) and 44 (plate still detected) reappear at the
        /// same offset, as in HandSensorError 140 and HandPlateStillDetected 144. Invalid type and
        /// unavailable sit at 42 and 43 here but at offsets 41 and 42 in the module bands.
        /// </summary>
        [System.ComponentModel.Description("Sensor: generic error")]
        SensorGenericError = 40,
        [System.ComponentModel.Description("Sensor: unable to read")]
        SensorReadError = 41,
        /// <summary>
        /// The leading "No Reference - " is part of the description string itself, so anything that
        /// reads the attribute gets it verbatim along with the message.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Invalid sensor type")]
        InvalidSensorType = 42,
        [System.ComponentModel.Description("No Reference - Unavailable sensor")]
        UnavailableSensor = 43,
        [System.ComponentModel.Description("No Reference - Plate still detected")]
        PlateStillDetected = 44,
        [System.ComponentModel.Description("Sensor: read-out value too small/large, sensor may be damaged")]
        SensorReadOutValueError = 45,

        /// <summary>
        /// Unlike the terse labels around it, this description is a complete sentence, and that
        /// sentence is the whole text returned when the attribute is read.
        /// </summary>
        [System.ComponentModel.Description("This instrument is out of service and cannot be used to run a plate. Please contact support for assistance.")]
        InstrumentOutOfService = 50,

        /// <summary>
        /// These unprefixed motion and thermal codes do match the offsets used in the module bands:
        /// adding a module base gives the counterpart, e.g. 100 + 60 = HandHomingError 160, 600 +
        /// 80 = DrawerFollowingError 680, 100 + 93 = HandTemperatureError 193.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Homing error")]
        HomingError = 60,
        [System.ComponentModel.Description("No Reference - Moving error")]
        MovingError = 70,
        [System.ComponentModel.Description("No Reference - Following error")]
        FollowingError = 80,
        [System.ComponentModel.Description("No Reference - Clear Faults error")]
        ClearFaultsError = 91,
        [System.ComponentModel.Description("No Reference - Temperature warning")]
        TemperatureWarning = 92,
        [System.ComponentModel.Description("No Reference - Temperature error")]
        TemperatureError = 93,
        /// <summary>
        /// No module-prefixed code shares offset 94 with this meaning; HandSkippedError 194 uses
        /// that slot for a different condition.
        /// </summary>
        [System.ComponentModel.Description("An error has prevented the instrument from completing a movement sequence, see logs for detailed information.")]
        RunSequenceError = 94,
        /// <summary>
        /// Codes 20 to 26 form the disk, log and backup band.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Disc: no write access")]
        DiscNoWriteAccess = 20,
        /// <summary>
        /// Because the backslash is itself escaped, the stored text contains the two characters
        /// backslash and n rather than a line break; the same holds for every description below
        /// that uses this sequence.
        /// </summary>
        [System.ComponentModel.Description("Not enough disk space.\\n\\nYou are running out of disk space.You can increase your free space by clearing your temporary data.\\n\\nContact your administrator for assistance with clearing the temporary data.")]
        DiscNotEnoughSpace = 21,
        [System.ComponentModel.Description("SP: Logs for selected date range not found.")]
        SPBackupDateRangeNotFound = 22,
        [System.ComponentModel.Description("No Reference - Disc: not found")]
        DiskNotFound = 23,
        [System.ComponentModel.Description("Backup version not match.")]
        BackupVersionNotMatch = 24,
        [System.ComponentModel.Description("Backup file not found.")]
        BackupFileNotFound = 25,
        [System.ComponentModel.Description("Generic IO Error.")]
        GenericIOError = 26,
        /// <summary>
        /// Codes 30 and 31 concern priority changes; 32 to 39 continue the same low band with plate
        /// loading and drawer refusals. Codes 35 to 39 all describe a rejected eject or retract
        /// request, not a hardware fault.
        /// </summary>
        [System.ComponentModel.Description("Change priority state unsatisfied")]
        ChangePriorityStateUnsatisfied = 30,
        [System.ComponentModel.Description("Change priority can not find substitute")]
        ChangePriorityCanNotFindSubstitute = 31,

        [System.ComponentModel.Description("Plate definition not found.\\n\\nThe system cannot load this plate because the plate type is not compatible. Please use a different plate type.")]
        PlateDefinitionNotFound = 32,
        [System.ComponentModel.Description("Drawer full")]
        DrawerFull = 33,
        [System.ComponentModel.Description("Expired plate")]
        ExpiredPlate = 34,
        [System.ComponentModel.Description("Eject retract rejected, drawer busy")]
        EjectRetractRejectedDrawerBusy = 35,
        [System.ComponentModel.Description("Retract rejected, wrong plate position")]
        RetractRejectedWrongPlatePosition = 36,
        [System.ComponentModel.Description("Eject rejected, drawer booked")]
        EjectRejectedDrawerBooked = 37,
        [System.ComponentModel.Description("Eject rejected, another drawer ejected")]
        EjectRejectedAnotherDrawerEjected = 38,
        [System.ComponentModel.Description("Eject rejected, no free slots")]
        EjectRejectedNoFreeSlots = 39,
        /// <summary>
        /// RunningPlateTaken 700 and DrawerPushedNoActionAllowed 706 are declared among the drawer
        /// codes but belong numerically to the 700 band that holds the plate data and connectivity
        /// codes near the end. Since values are explicit, where they are placed has no effect.
        /// </summary>
        [System.ComponentModel.Description("If you remove the plate from the tray, the plate will be skipped from run schedule")]
        RunningPlateTaken = 700,
        [System.ComponentModel.Description("Drawer was pushed while no action is allowed.")]
        DrawerPushedNoActionAllowed = 706,
        /// <summary>
        /// AutoRetractWarning 851 sits next to RejectedRequestRequiredModuleBusy 850, which is
        /// declared much later.
        /// </summary>
        [System.ComponentModel.Description("Auto retract warning")]
        AutoRetractWarning = 851,
        /// <summary>
        /// Module parameter checks reuse low offsets across bands: 201 and 401 are the
        /// unsupported-plate-type codes of PrimerRoller and Imager, and 202 to 205, 302 to 303 and
        /// 402 to 404 are range or waypoint checks.
        /// </summary>
        [System.ComponentModel.Description("PrimerRoller: unsupported plate type")]
        PrimerRollerUnsupportedPlateType = 201,
        [System.ComponentModel.Description("Imager: unsupported plate type")]
        ImagerUnsupportedPlateType = 401,
        [System.ComponentModel.Description("PrimerRoller: position out of range")]
        PrimerRollerPositionOutOfRange = 202,
        [System.ComponentModel.Description("PrimerRoller: velocity out of range")]
        PrimerRollerVelocityOutOfRange = 203,
        [System.ComponentModel.Description("PrimerRoller: acceleration out of range")]
        PrimerRollerAccelerationOutOfRange = 204,
        [System.ComponentModel.Description("PrimerRoller: waypoint not found")]
        PrimerRollerWaypointNotFound = 205,
        [System.ComponentModel.Description("Cycler: temperature out of range")]
        CyclerTemperatureOutOfRange = 302,
        [System.ComponentModel.Description("Cycler: ramping speed out of range")]
        CyclerRampingSpeedOutOfRange = 303,
        /// <summary>
        /// The empty-steps code is 304 for Cycler but 405 for Imager, so the offset within a band
        /// is not uniform for this condition.
        /// </summary>
        [System.ComponentModel.Description("Cycler: empty steps")]
        CyclerEmptyTask = 304,
        [System.ComponentModel.Description("Imaging channels does not exist.\\n\\nThe system cannot load this plate because the channels used for its imaging parameters do not exist in this instrument.\\n\\nIf you wish to change your installed channels, contact support for assistance.")]
        ImagerChannelNotAvailable = 402,
        [System.ComponentModel.Description("Imager: gain out of range")]
        ImagerGainOutOfRange = 403,
        [System.ComponentModel.Description("Imager: exposure out of range")]
        ImagerExposureOutOfRange = 404,
        /// <summary>
        /// Codes 407 to 409 are declared before 405; numeric order and declaration order differ
        /// throughout the Imager entries.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Imager: exposure not supported")]
        ImagerExposureNotSupported = 407,
        [System.ComponentModel.Description("No Reference - Imager: gain not supported")]
        ImagerGainNotSupported = 408,
        [System.ComponentModel.Description("No Reference - Imager: set binning error")]
        ImagerSetBinningError = 409,
        [System.ComponentModel.Description("Imager: empty steps")]
        ImagerEmptyTask = 405,
        /// <summary>
        /// Aborted codes are 206, 311 and 411, and the "former runstep failed" codes are 310 and
        /// 410. PrimerRoller has an aborted code but no "not executed" code.
        /// </summary>
        [System.ComponentModel.Description("PrimerRoller: aborted")]
        PrimerRollerAborted = 206,
        [System.ComponentModel.Description("Cycler: not executed - former runstep failed")]
        CyclerNotExecutedFormerRunStepFailed = 310,
        [System.ComponentModel.Description("Cycler: aborted")]
        CyclerAborted = 311,
        [System.ComponentModel.Description("Imager: not executed - former runstep failed")]
        ImagerNotExecutedFormerRunStepFailed = 410,
        [System.ComponentModel.Description("Imager: aborted")]
        ImagerAborted = 411,
        /// <summary>
        /// Codes 120 to 122 sit in the Hand band, but only 120 names Hand in its text; 121 and 122
        /// carry full user instructions about barcode and top seal.
        /// </summary>
        [System.ComponentModel.Description("Hand: barcode error")]
        HandBarcodeGenericError = 120,

        [System.ComponentModel.Description("The system cannot read the plate barcode.\\n\\nCheck to ensure that the plate has been placed in the tray in the correct direction.\\n\\nIf the plate orientation is correct, contact support for assistance.")]
        BarcodeNotDetected = 121,

        [System.ComponentModel.Description("The system cannot find top seal of the plate.\\n\\nCheck to ensure that the plate has top seal installed.\\n\\nIf the top seal is installed, contact support for assistance.")]
        TopSealNotDetected = 122,
        /// <summary>
        /// Cycler operation failures occupy 320 to 332. Codes 327 to 329 are unused, and
        /// CyclerRestarted 330 sits among them even though its text names no failure.
        /// </summary>
        [System.ComponentModel.Description("Cycler: Enabling error")]
        CyclerEnablingError = 320,
        [System.ComponentModel.Description("Cycler: Disabling error")]
        CyclerDisablingError = 321,
        [System.ComponentModel.Description("No Reference - Cycler: StartingRampSoak error")]
        CyclerStartingRampSoakError = 322,
        [System.ComponentModel.Description("No Reference - Cycler: StoppingRampSoak error")]
        CyclerStoppingRampSoakError = 323,
        [System.ComponentModel.Description("Cycler: SetTemperature error")]
        CyclerSetTemperatureError = 324,
        [System.ComponentModel.Description("No Reference - Cycler: GetCurrentTemperature error")]
        CyclerGetCurrentTemperatureError = 325,
        [System.ComponentModel.Description("Cycler: Maintenance error")]
        CyclerMaintenanceError = 326,
        [System.ComponentModel.Description("Cycler: Restarted")]
        CyclerRestarted = 330,
        [System.ComponentModel.Description("No Reference - Cycler: RampSoakStatus error")]
        CyclerRampSoakStatusError = 331,
        [System.ComponentModel.Description("No Reference - Cycler: GetTargetTemperature error")]
        CyclerGetTargetTemperatureError = 332,
        /// <summary>
        /// Imager operation codes use 420, 422, 424 and 430; the member named for the LED has "set
        /// brightness error" as its description text.
        /// </summary>
        [System.ComponentModel.Description("Imager: Timeout")]
        ImagerTimeOut = 420,
        [System.ComponentModel.Description("No Reference - Imager: preview error")]
        ImagerPreviewError = 422,
        [System.ComponentModel.Description("Imager: set brightness error")]
        ImagerPowerLEDError = 424,
        [System.ComponentModel.Description("No Reference - Imager: calculate auto-exposure error")]
        ImagerCalculateAutoExposure = 430,
        /// <summary>
        /// Drawer operation codes 630 and 631 have no counterparts in the other module bands.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Drawer: set plates error")]
        DrawerSetPlatesError = 630,
        [System.ComponentModel.Description("No Reference - Drawer: Led indicator error")]
        DrawerLedIndicatorError = 631,
        /// <summary>
        /// The module sensor block repeats offsets 40 to 44 for Hand, PrimerRoller, Cycler and
        /// Drawer, e.g. 200 + 42 = PrimerRollerUnavailableSensor 242; Imager has no entries here.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: sensor error")]
        HandSensorError = 140,
        [System.ComponentModel.Description("No Reference - PrimerRoller: sensor error")]
        PrimerRollerSensorError = 240,
        [System.ComponentModel.Description("No Reference - Cycler: sensor error")]
        CyclerSensorError = 340,
        [System.ComponentModel.Description("No Reference - Drawer: sensor error")]
        DrawerSensorError = 640,
        [System.ComponentModel.Description("No Reference - Hand: invalid sensor type")]
        HandInvalidSensorType = 141,
        [System.ComponentModel.Description("No Reference - PrimerRoller: invalid sensor type")]
        PrimerRollerInvalidSensorType = 241,
        [System.ComponentModel.Description("No Reference - Cycler: invalid sensor type")]
        CyclerInvalidSensorType = 341,
        [System.ComponentModel.Description("No Reference - Drawer: invalid sensor type")]
        DrawerInvalidSensorType = 641,
        [System.ComponentModel.Description("No Reference - Hand: sensor not available")]
        HandUnavailableSensor = 142,
        [System.ComponentModel.Description("No Reference - PrimerRoller: sensor not available")]
        PrimerRollerUnavailableSensor = 242,
        [System.ComponentModel.Description("No Reference - Cycler: sensor not available")]
        CyclerUnavailableSensor = 342,
        [System.ComponentModel.Description("No Reference - Drawer: sensor not available")]
        DrawerUnavailableSensor = 642,
        /// <summary>
        /// Offset 43 is "not loaded" for three modules but "not detected" for Cycler; the member
        /// names all use NotDetected.
        /// </summary>
        [System.ComponentModel.Description("Hand: plate is not loaded")]
        HandPlateNotDetected = 143,
        [System.ComponentModel.Description("PrimerRoller: plate is not loaded")]
        PrimerRollerPlateNotDetected = 243,
        [System.ComponentModel.Description("Cycler: plate is not detected")]
        CyclerPlateNotDetected = 343,
        [System.ComponentModel.Description("Drawer: plate is not loaded")]
        DrawerPlateNotDetected = 643,
        [System.ComponentModel.Description("Hand: plate still detected")]
        HandPlateStillDetected = 144,
        [System.ComponentModel.Description("PrimerRoller: plate still detected")]
        PrimerRollerPlateStillDetected = 244,
        [System.ComponentModel.Description("Cycler: plate still detected")]
        CyclerPlateStillDetected = 344,
        [System.ComponentModel.Description("Drawer: plate still detected")]
        DrawerPlateStillDetected = 644,
        /// <summary>
        /// Offset 50 marks a failed step from the previous run: 250 priming, 350 cycling, 450
        /// imaging. Hand and Drawer have no such code.
        /// </summary>
        [System.ComponentModel.Description("You cannot re-run this plate because the priming step failed in the last run, rendering this plate unusable.")]
        LastPrimingStepFailed = 250,

        [System.ComponentModel.Description("The cycling step failed in the last run.\\n\\nYou can re-run this plate after adding a new run step or remove the plate from the tray and edit the plate in the Software Suite.")]
        LastCyclingStepFailed = 350,

        [System.ComponentModel.Description("The imaging step failed in the last run.\\n\\nYou can re-run this plate after adding a new run step, or remove the plate from the tray and edit the plate in the Software Suite.")]
        LastImagingStepFailed = 450,
        /// <summary>
        /// Offset 60 gives a homing code in all five module bands: 160, 260, 360, 460, 660.
        /// </summary>
        [System.ComponentModel.Description("Hand: homing error")]
        HandHomingError = 160,
        [System.ComponentModel.Description("PrimerRoller: homing error")]
        PrimerRollerHomingError = 260,
        [System.ComponentModel.Description("Cycler: homing error")]
        CyclerHomingError = 360,
        [System.ComponentModel.Description("Imager: homing error")]
        ImagerHomingError = 460,
        [System.ComponentModel.Description("Drawer: homing error")]
        DrawerHomingError = 660,
        /// <summary>
        /// Sub-assembly homing codes follow their module's homing code: 262 to 264 for PrimerRoller
        /// parts and 461 for the Imager channel.
        /// </summary>
        [System.ComponentModel.Description("No Reference - PrimerRoller: homing roller error")]
        PrimerRollerHomingRollerError = 262,
        [System.ComponentModel.Description("No Reference - PrimerRoller: homing filler error")]
        PrimerRollerHomingFillerError = 263,
        [System.ComponentModel.Description("No Reference - PrimerRoller: homing clamper error")]
        PrimerRollerHomingClamperError = 264,
        [System.ComponentModel.Description("No Reference - Imager: channel homing error")]
        ImagerFilterChangerHomingError = 461,
        /// <summary>
        /// Offset 70 gives a moving code for Hand, PrimerRoller, Imager and Drawer but not Cycler,
        /// whose nearest entry is the clamper code 373.
        /// </summary>
        [System.ComponentModel.Description("Hand: moving error")]
        HandMovingError = 170,
        [System.ComponentModel.Description("No Reference - PrimerRoller: moving error")]
        PrimerRollerMovingError = 270,
        [System.ComponentModel.Description("No Reference - Imager: moving error")]
        ImagerMovingError = 470,
        [System.ComponentModel.Description("No Reference - Drawer: moving error")]
        DrawerMovingError = 670,
        /// <summary>
        /// Hand axis and tool codes fill 171 to 177 except 174.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: X-axis error")]
        HandXaxisError = 171,
        [System.ComponentModel.Description("No Reference - Hand: Y-axis error")]
        HandYaxisError = 172,
        [System.ComponentModel.Description("No Reference - Hand: Z-axis error")]
        HandZaxisError = 173,
        [System.ComponentModel.Description("Hand: clamper error")]
        HandClamperError = 175,
        [System.ComponentModel.Description("Hand: No target position is specified")]
        HandNoTargetPosition = 176,
        [System.ComponentModel.Description("Hand : Bad teaching")]
        HandBadTeaching = 177,
        [System.ComponentModel.Description("PrimerRoller: roller error")]
        PrimerRollerRollerError = 272,
        [System.ComponentModel.Description("PrimerRoller: filler error")]
        PrimerRollerFillerError = 273,
        [System.ComponentModel.Description("PrimerRoller: clamper error")]
        PrimerRollerClamperError = 274,
        /// <summary>
        /// PrimerRoller part failures run from 272 to 275, one offset above their homing
        /// counterparts at 262 to 264.
        /// </summary>
        [System.ComponentModel.Description("PrimerRoller: pressure interrupted")]
        PrimerRollerPressureInterrupted = 275,
        [System.ComponentModel.Description("Cycler: clamper error")]
        CyclerClamperMovingError = 373,
        [System.ComponentModel.Description("Imager: channel error")]
        ImagerFIlterChangerMovingError = 471,
        /// <summary>
        /// Drawer codes 675 and 676 extend the moving offset with drawer-specific cases.
        /// </summary>
        [System.ComponentModel.Description("Drawer: eject-retract error")]
        DrawerEjectRetractError = 675,
        [System.ComponentModel.Description("Drawer: excessive manual push request")]
        DrawerExcessiveManualPushRequest = 676,
        /// <summary>
        /// Offset 80 gives a following code in all five module bands: 180, 280, 380, 480, 680.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: following error")]
        HandFollowingError = 180,
        [System.ComponentModel.Description("No Reference - PrimerRoller: following error")]
        PrimerRollerFollowingError = 280,
        [System.ComponentModel.Description("No Reference - Cycler: following error")]
        CyclerFollowingError = 380,
        [System.ComponentModel.Description("No Reference - Imager: following error")]
        ImagerFollowingError = 480,
        [System.ComponentModel.Description("No Reference - Drawer: following error")]
        DrawerFollowingError = 680,
        /// <summary>
        /// Offsets 91 to 93 appear only in the Hand band; 194 is a Hand-only code whose text asks
        /// for a restart.
        /// </summary>
        [System.ComponentModel.Description("No Reference - Hand: clear faults error")]
        HandClearFaultsError = 191,
        [System.ComponentModel.Description("No Reference - Hand: temperature warning")]
        HandTemperatureWarning = 192,
        [System.ComponentModel.Description("No Reference - Hand: temperature error")]
        HandTemperatureError = 193,
        [System.ComponentModel.Description("Hand: motor skipped, please restart the instrument")]
        HandSkippedError = 194,
        /// <summary>
        /// Codes 701 to 704 report empty plate fields, 710 to 713 concern plate lookup and suite
        /// validation, 714 to 720 concern configuration and network calls, and 750 reports a failed
        /// restart.
        /// </summary>
        [System.ComponentModel.Description("Plate barcode is empty")]
        PlateBarcodeIsEmpty = 701,
        [System.ComponentModel.Description("Plate Name is empty")]
        PlateNameIsEmpty = 702,
        [System.ComponentModel.Description("No Reference - Plate Description is empty")]
        PlateDescriptionIsEmpty = 703,
        [System.ComponentModel.Description("dPcr Run Step is empty")]
        DpcrRunStepIsEmpty = 704,
        [System.ComponentModel.Description("Barcode not found")]
        BarcodeNotFound = 710,
        [System.ComponentModel.Description("There is a connectivity issue between the instrument and the software suite.\\n\\nCheck your internet connection.")]
        SuiteConnectivityProblem = 711,
        [System.ComponentModel.Description("The system cannot load this plate.\\n\\nThe plate has not been finally defined on the Suite. Please make sure all parameters already defined for this plate.")]
        PlateStatusDrafted = 712,

        /// <summary>
        /// Unlike the descriptions around it, this one starts in lower case; the text is returned
        /// exactly as written.
        /// </summary>
        [System.ComponentModel.Description("failed suite validation, please check log or contact administrator")]
        SuiteValidationFailed = 713,
        [System.ComponentModel.Description("Fail to save configuration")]
        SaveConfigurationFailed = 714,
        [System.ComponentModel.Description("Fail to apply new configuration")]
        ApplyNewConfigurationFailed = 715,
        [System.ComponentModel.Description("Unable to connect to access point.")]
        ConnectAccessPointFailed = 716,
        [System.ComponentModel.Description("Unable to disconnect from access point.")]
        DisconnectAccessPointFailed = 717,
        [System.ComponentModel.Description("Unable to get access point status.")]
        GetAccessPointStatusFailed = 718,
        [System.ComponentModel.Description("Unable to get instrument hostname.")]
        GetHostNameFailed = 719,
        [System.ComponentModel.Description("Unable to set instrument hostname.")]
        SetHostNameFailed = 720,
        [System.ComponentModel.Description("Restart failed")]
        RestartFailed = 750,
        /// <summary>
        /// Calibration and servicing requests use 800 to 814, with 804 and 805 unused; the fill
        /// calibration rejections sit separately at 1804 to 1807.
        /// </summary>
        [System.ComponentModel.Description("Teaching plate not found")]
        TeachingPlateNotFound = 800,
        [System.ComponentModel.Description("Teaching configError")]
        TeachingConfigError = 801,
        [System.ComponentModel.Description("Rejected another hand calibration in progress")]
        RejectedAnotherHandCalibrationInProgress = 802,
        [System.ComponentModel.Description("Rejected save hand calibration not complete")]
        RejectedSaveHandCalibrationNotComplete = 803,
        [System.ComponentModel.Description("Rejected another priming Z calibration in progress")]
        RejectedAnotherPrimingZCalibrationInProgress = 806,
        [System.ComponentModel.Description("Rejected save priming Z calibration not complete")]
        RejectedSavePrimingZCalibrationNotComplete = 807,
        [System.ComponentModel.Description("Rejected calibration request, wrong state")]
        RejectedCalibrationRequestWrongState = 808,
        [System.ComponentModel.Description("Rejected another imager calibration in progress")]
        RejectedAnotherImagerCalibrationInProgress = 809,
        [System.ComponentModel.Description("Plate not found in drawer")]
        PlateNotFoundInDrawer = 810,
        [System.ComponentModel.Description("Cycler calibration timeout")]
        CyclerMaintenanceTimeOut = 811,
        [System.ComponentModel.Description("Rejected another cycler calibration in progress")]
        RejectedAnotherCyclerCalibrationInProgress = 812,
        [System.ComponentModel.Description("Rejected another cycler servicing in progress")]
        RejectedAnotherCyclerServicingInProgress = 813,
        [System.ComponentModel.Description("Rejected servicing request, wrong state")]
        RejectedServicingRequestWrongState = 814,
        /// <summary>
        /// Code 850 is a general refusal because a module is busy, distinct from the
        /// calibration-specific refusals above.
        /// </summary>
        [System.ComponentModel.Description("Rejected request, required module busy")]
        RejectedRequestRequiredModuleBusy = 850,

        /// <summary>
        /// Firmware compatibility and update codes occupy 900 to 902.
        /// </summary>
        [System.ComponentModel.Description("The FW version installed on this instrument is not compatible with installed SW version")]
        FwVersionNotCompatible = 900,
        [System.ComponentModel.Description("The expected FW version binary could not be found.")]
        ExpectedFwVersionBinaryNotFound = 901,
        [System.ComponentModel.Description("Failed to update Fw Version.")]
        FwVersionUpdateFailed = 902,
        /// <summary>
        /// Codes 951 to 955 cover suite configuration, reachability, proxy requirements and upload.
        /// </summary>
        [System.ComponentModel.Description("Provided suite configuration is invalid")]
        SuiteConfigurationInvalid = 951,
        [System.ComponentModel.Description("Suite server could not be reached")]
        SuiteServerNotFound = 952,
        [System.ComponentModel.Description("Suite server require proxy access")]
        SuiteServerRequireProxy = 953,
        [System.ComponentModel.Description("Proxy server require proxy authentication")]
        SuiteServerRequireProxyAuthentication = 954,
        [System.ComponentModel.Description("Failed to upload imaging result to suite")]
        FailedToUploadImageToSuite = 955,
        /// <summary>
        /// Codes 1100 to 1102 cover an unimplemented suite API and plate lock ownership.
        /// </summary>
        [System.ComponentModel.Description("Suite API not implemented")]
        SuiteApiNotImplemented = 1100,
        [System.ComponentModel.Description("Lock already own")]
        PlateAlreadyOwned = 1101,
        [System.ComponentModel.Description("The plate already registered in another instrument")]
        PlateHasLockedByAnother = 1102,

        /// <summary>
        /// The fill calibration and servicing refusals 1804 to 1807 are the only members in the
        /// 1800s.
        /// </summary>
        [System.ComponentModel.Description("Rejected another fill calibration in progress")]
        RejectedAnotherFillCalibrationInProgress = 1804,
        [System.ComponentModel.Description("Rejected save fill calibration not complete")]
        RejectedSavefillCalibrationNotComplete = 1805,
        [System.ComponentModel.Description("Rejected fill calibration not yet running")]
        RejectedFillCalibrationNotRunning = 1806,
        [System.ComponentModel.Description("Rejected fill servicing not yet running")]
        RejectedFillServicingNotRunning = 1807,


        /// <summary>
        /// Codes 10001 and 11001 stand alone, each far from any other value.
        /// </summary>
        [System.ComponentModel.Description("Reset module counter error")]
        ResetCounterError = 10001,
        [System.ComponentModel.Description("Clear module fault error")]
        ClearModuleFaultError = 11001,

        /// <summary>
        /// Codes 8000 to 8002 are declared after 11001 but are numerically lower; they report
        /// API-level and state-transition failures.
        /// </summary>
        [System.ComponentModel.Description("Generic API error")]
        GenericApiError = 8000,
        [System.ComponentModel.Description("Wrong state")]
        WrongState = 8001,
        [System.ComponentModel.Description("Invalid module state transition")]
        InvalidModuleStateTransition = 8002,
        /// <summary>
        /// This is the only negative member, so a test such as value &gt; 0 does not catch every
        /// failure, while a comparison with Ok does.
        /// </summary>
        [System.ComponentModel.Description("Unhandled exception")]
        UnhandledException = -9000,

        /// <summary>
        /// Authentication and session codes occupy 12001 to 12010.
        /// </summary>
        [System.ComponentModel.Description("Unable to connect authorization server")]
        AuthServerConnFailed = 12001,
        [System.ComponentModel.Description("Invalid authorization server credentials")]
        AuthServerInvalidCredential = 12002,
        /// <summary>
        /// AuthUserNotFound and AuthWrongPassword share the value 12003 and the same description,
        /// so at runtime they are one value: comparing either with 12003 succeeds, and converting
        /// 12003 back to a name yields only one of them.
        /// </summary>
        [System.ComponentModel.Description("Login or/and password are incorrect")]
        AuthUserNotFound = 12003,
        [System.ComponentModel.Description("Login or/and password are incorrect")]
        AuthWrongPassword = 12003,
        [System.ComponentModel.Description("Your account is locked")]
        AccountLockedDown = 12004,
        [System.ComponentModel.Description("Invalid or nonexist token. Please login.")]
        AuthServerInvalidToken = 12005,
        [System.ComponentModel.Description("Session still active")]
        SessionStillActive = 12006,
        [System.ComponentModel.Description("Not allowed access the module. Insufficient access level")]
        AccessNotAllowed = 12007,
        /// <summary>
        /// Codes 12008 to 12010 ask for a login or password; the descriptions for 12008 and 12010
        /// end with a trailing space that is part of the string.
        /// </summary>
        [System.ComponentModel.Description("Please login to eject ")]
        EjectOperationRequireLogin = 12008,
        [System.ComponentModel.Description("Provided password not match with stored password")]
        PasswordNotMatch = 12009,
        [System.ComponentModel.Description("Administrator password required ")]
        AdministratorPasswordRequired = 12010,

        /// <summary>
        /// At 120091 this is the largest value, well outside the 12001 to 12010 band declared just
        /// above it, yet it still fits the int underlying type.
        /// </summary>
        [System.ComponentModel.Description("Data submit failed")]
        UMSubmitFailed = 120091,
    }
}
