namespace InstrumentFunctions
{
    namespace DeviceManager
    {
        /// <summary>
        /// State of a dedicated device
        /// </summary>
        enum DeviceState
        {
            /// <summary>
            /// Device is unused and available for instruction
            /// </summary>
            Unused,

            /// <summary>
            /// Device is currently occupied by another thread or
            /// has its own active state that would influence received
            /// commands
            /// </summary>
            Busy,
        }
    }
}
