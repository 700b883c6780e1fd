using System.ComponentModel;

namespace Flash.DataModel.Database.Enums
{
    /// <summary>
    /// Audit-trail events; the description is the event action sent to the Suite.
    /// </summary>
    public enum SynchronizationAuditEnum
    {
        [Description("CALIBRATION")]
        Calibration = 6001,
        [Description("PLATE_SCHEDULE_UPDATED")]
        PlateScheduleUpdate = 6002,
        [Description("EXPERIMENT_RUN")]
        ExperimentRun = 6003,
        [Description("EXPERIMENT_CANCELED")]
        ExperimentCanceled = 6004,
        [Description("CREATING_SUPPORT_PACKAGE")]
        CreatingSupportPackage = 6005,
        [Description("UPDATE_STARTED")]
        UpdateStarted = 6006,
        [Description("DRAWER")]
        Drawer = 6007,
        [Description("ERROR_CLEARING")]
        ErrorClearing = 6008,
        [Description("LOG_IN_SUCCESS")]
        LogInSuccessAction = 6009,
        [Description("LOG_IN_FAILURE")]
        LogInUserFailedAction = 6010,
        [Description("USER_LOG_OFF")]
        UserLogOffAction = 6011,
        [Description("AUTO_LOG_OFF")]
        AutoLogOffAction = 6012,
        [Description("THERMOCYCLER_USED")]
        ThermocyclerUsed = 6013,
        [Description("SET_AUTO_LOG_OFF_SETTINGS")]
        SetAutoLogOffSettings = 6014,

        // Names the Suite connector uses for the events above.
        [Description("CALIBRATION")]
        CalibrationEvent = Calibration,
        [Description("PLATE_SCHEDULE_UPDATED")]
        PlateScheduleUpdatedEvent = PlateScheduleUpdate,
        [Description("EXPERIMENT_RUN")]
        ExperimentRunEvent = ExperimentRun,
        [Description("EXPERIMENT_CANCELED")]
        ExperimentCanceledEvent = ExperimentCanceled,
        [Description("CREATING_SUPPORT_PACKAGE")]
        CreatingSupportPackageEvent = CreatingSupportPackage,
        [Description("UPDATE_STARTED")]
        UpdateStartedEvent = UpdateStarted,
        [Description("DRAWER")]
        DrawerEvent = Drawer,
        [Description("ERROR_CLEARING")]
        ErrorClearingEvent = ErrorClearing,
        [Description("LOG_IN_SUCCESS")]
        LogInSuccessActionEvent = LogInSuccessAction,
        [Description("LOG_IN_FAILURE")]
        LogInFailureActionEvent = LogInUserFailedAction,
        [Description("USER_LOG_OFF")]
        UserLogOffActionEvent = UserLogOffAction,
        [Description("AUTO_LOG_OFF")]
        AutoLogOffActionEvent = AutoLogOffAction,
        [Description("THERMOCYCLER_USED")]
        ThermoCyclerUsedEvent = ThermocyclerUsed,
        [Description("SET_AUTO_LOG_OFF_SETTINGS")]
        SetAutoLogOffSettingsEvent = SetAutoLogOffSettings
    }
}
