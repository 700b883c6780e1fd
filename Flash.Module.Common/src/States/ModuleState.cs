namespace Flash.Module.Common.States
{
    /// <summary>
    /// Represent a module state.
    /// <para>Before Module (Column, Gripper, or Incubator) start its operation,
    /// a preparation process is required. This preparation has to be executed once
    /// after the instrument switched On. These preparations include Initializing
    /// the communication channel, homing its motor and light fork sensor. After its
    /// preparation complete, the module will switch to Idle state that represent
    /// module ready for operation.</para>
    /// <para>After the module in Idle state, we can run module methods. When it is
    /// executing its operation command (e.g. RetrievePlate, Shake, MoveAxis) the
    /// module will switch to Busy state. After an error occurred (e.g. timeout, module
    /// report error), the module will switch to Faulted state.</para>
    /// <para>Whenever there is a module set to Faulted state, the state of the whole
    /// instrument will switch to Faulted as well. User will not be allowed to run any
    /// operation until the instrument switched back to Idle state. To be able to switch
    /// back, user must execute ClearFault method.</para>
    /// </summary>
    /// <example>
    /// <code>
    ///  ModuleState moduleState = ModuleState.Idle;
    ///  return moduleState == ModuleState.Busy;
    /// </code>
    /// </example>
    public enum ModuleState
    {
        /// <summary>
        /// After you powered on the instrument the module will be in Uninitialized state.
        /// </summary>
        Uninitialized = 0,

        /// <summary>
        /// The module is preparing its communication with instrumentEngine and others.
        /// </summary>
        Initializing = 1,

        /// <summary>
        /// The module is moving its motor to its home position.
        /// </summary>
        Homing = 2,

        /// <summary>
        /// Represent a state when module ready for operation.
        /// </summary>
        Idle = 3,

        /// <summary>
        /// The module is executing operation command.
        /// </summary>
        /// <remarks>
        /// All commands (i.e. methods call) are not allowed to interrupt the operation.
        /// </remarks>
        /// <example>
        /// A Busy column will not allow RetrievePlate or any other commands.
        /// </example>
        Busy = 4,

        /// <summary>
        /// As mentioned above, the module will be in this state when error occurred.
        /// </summary>
        Fault = 5,

        /// <summary>
        /// This state occurs when user powered off the instrument.
        /// </summary>
        ShuttingDown = 6,

        // Names the hand, imager and feature code use. NotInitialized is the state every module starts in
        // (ModuleBase starts at default), Faulted/Error the fault state, Ready the idle state.
        NotInitialized = Uninitialized,
        Faulted = Fault,
        Error = Fault,
        Ready = Idle,
        Unknown = 7,
        StandardBusy = 8,
        HomeBusy = 9,
        ShutdownBusy = 10,
        InHome = 11,
        InUse = 12,
        Initialized = 13
    }
}
