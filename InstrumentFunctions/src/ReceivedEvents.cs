/*
 * Bit flags with one power-of-two bit per IFunctionEvents notification, so several notifications
 * can be held in one value.
 */
using System;

namespace InstrumentFunctions
{
    namespace Test
    {
        [Flags]
        public enum ReceivedEvents
        {
            None = 0x00000000,
            GenericError = 0x00000001,
            DeviceStarted = 0x00000002,
            FirmwareUpdate = 0x00000004,
            PlateStatusChanged = 0x00000008,
            DigitalPowerOutputError = 0x00000010,
            DebugEvent = 0x00000020,

            MotionStarted = 0x00000040,
            MotionCompleted = 0x00000080,
            MotorError = 0x00000100,

            TemperatureRampingStarted = 0x00000200,
            TemperatureRampingComplete = 0x00000400,
            CyclerError = 0x00000800,
            CyclerMaintenanceInfo = 0x00001000,
            TemperatureLogging = 0x00002000,
            LedError = 0x00004000,
            ButtonPressed = 0x00008000,
            /// <summary>
            /// HomeComplete takes the highest bit although its method sits mid-list, so bits don't
            /// follow declaration order; all flags together equal 0x0001FFFF.
            /// </summary>
            HomeComplete = 0x00010000,
        }
    }
}
