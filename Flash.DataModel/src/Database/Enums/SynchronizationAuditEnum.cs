using System.ComponentModel;

namespace Flash.DataModel.Database.Enums
{
    /// <summary>
    ///     Audit trail events reported to the Suite; the description is the event action sent.
    ///     The ...Event names are the names the Suite client uses for the same events.
    /// </summary>
    public enum SynchronizationAuditEnum
    {
        [Description("AUTO_LOG_OFF_ACTION")]
        AutoLogOffAction = 6001,
        [Description("CALIBRATION")]
        Calibration = 6002,
        [Description("CREATING_SUPPORT_PACKAGE")]
        CreatingSupportPackage = 6003,
        [Description("DRAWER")]
        Drawer = 6004,
        [Description("ERROR_CLEARING")]
        ErrorClearing = 6005,
        [Description("EXPERIMENT_CANCELED")]
        ExperimentCanceled = 6006,
        [Description("EXPERIMENT_RUN")]
        ExperimentRun = 6007,
        [Description("LOG_IN_USER_FAILED_ACTION")]
        LogInUserFailedAction = 6008,
        [Description("LOG_IN_SUCCESS_ACTION")]
        LogInSuccessAction = 6009,
        [Description("PLATE_SCHEDULE_UPDATE")]
        PlateScheduleUpdate = 6010,
        [Description("SET_AUTO_LOG_OFF_SETTINGS")]
        SetAutoLogOffSettings = 6011,
        [Description("THERMOCYCLER_USED")]
        ThermocyclerUsed = 6012,
        [Description("UPDATE_STARTED")]
        UpdateStarted = 6013,
        [Description("USER_LOG_OFF_ACTION")]
        UserLogOffAction = 6014,

        [Description("AUTO_LOG_OFF_ACTION")]
        AutoLogOffActionEvent = AutoLogOffAction,
        [Description("CALIBRATION")]
        CalibrationEvent = Calibration,
        [Description("CREATING_SUPPORT_PACKAGE")]
        CreatingSupportPackageEvent = CreatingSupportPackage,
        [Description("DRAWER")]
        DrawerEvent = Drawer,
        [Description("ERROR_CLEARING")]
        ErrorClearingEvent = ErrorClearing,
        [Description("EXPERIMENT_CANCELED")]
        ExperimentCanceledEvent = ExperimentCanceled,
        [Description("EXPERIMENT_RUN")]
        ExperimentRunEvent = ExperimentRun,
        [Description("LOG_IN_USER_FAILED_ACTION")]
        LogInFailureActionEvent = LogInUserFailedAction,
        [Description("LOG_IN_SUCCESS_ACTION")]
        LogInSuccessActionEvent = LogInSuccessAction,
        [Description("PLATE_SCHEDULE_UPDATE")]
        PlateScheduleUpdatedEvent = PlateScheduleUpdate,
        [Description("SET_AUTO_LOG_OFF_SETTINGS")]
        SetAutoLogOffSettingsEvent = SetAutoLogOffSettings,
        [Description("THERMOCYCLER_USED")]
        ThermoCyclerUsedEvent = ThermocyclerUsed,
        [Description("UPDATE_STARTED")]
        UpdateStartedEvent = UpdateStarted,
        [Description("USER_LOG_OFF_ACTION")]
        UserLogOffActionEvent = UserLogOffAction
    }
}
