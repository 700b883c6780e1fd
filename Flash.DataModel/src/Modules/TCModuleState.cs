namespace Flash.DataModel.Modules
{
    /// <summary>
    /// States of the thermocycler module. A module starts in <see cref="NotInitialized"/>.
    /// The module's transitions name one state twice: a clamped plate with the thermo control off is
    /// <see cref="Idle"/> (Clamp ends in Clamped, EnableThermoControl needs Idle), an open clamper is
    /// <see cref="Initialized"/> (UnClamp ends in UnClamped, Clamp needs Initialized).
    /// <see cref="Error"/> is the state held while an operation runs.
    /// </summary>
    public enum TCModuleState
    {
        NotInitialized = 0,
        Initialized = 1,
        UnClamped = Initialized,
        Clamping = 2,
        Clamped = 3,
        Idle = Clamped,
        Enabled = 4,
        Cooling = 5,
        Servicing = 6,
        Error = 7,
        Faulted = 8
    }
}
