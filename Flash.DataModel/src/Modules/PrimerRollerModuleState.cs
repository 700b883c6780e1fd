namespace Flash.DataModel.Modules
{
    /// <summary>
    /// States of the primer roller module. A module starts in <see cref="Created"/>; Fault, Faulted and
    /// Error name the one fault state.
    /// </summary>
    public enum PrimerRollerModuleState
    {
        Created = 0,
        Initializing = 1,
        Initialized = 2,
        PressureArmUnClamped = 3,
        RollClamped = 4,
        PrimerRollPrepared = 5,
        Rolling = 6,
        PrimerRollRolled = 7,
        Busy = 8,
        PlateDetected = 9,
        Fault = 10,
        Faulted = Fault,
        Error = Fault
    }
}
