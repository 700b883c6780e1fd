/*
 * Records device events delivered through the IFunctionEvents callbacks. Every handler follows the
 * same three steps. It writes a timestamped header and the event's text to the console, ORs the
 * matching ReceivedEvents flag into Status, and pushes the event onto a per-event stack in
 * EventData keyed by the handler's own name. The class itself never resets Status or EventData, so
 * both accumulate for the life of the instance. A caller checks the flags to see whether an event
 * arrived and peeks or pops the stack for the newest payload.
 */
using System;
using System.Collections.Generic;
using InstrumentInterface;
using System.ServiceModel;
using System.Collections;
using InstrumentFunctions.Logging;
using InstrumentFunctions.Exceptions;

namespace InstrumentFunctions.Test
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.Xml.Serialization;
    using Command;
    using Exceptions;
    using Logging;

    /// <summary>
    /// Callback client that prints received device events and collects them per event type.
    /// </summary>
    public class TestServiceCallbackClient : IFunctionEvents
    {
        /// <summary>
        /// Gets the current timestamp used for console output.
        /// </summary>
        private string CurrentTimestamp
        {
            // Local time with a four-digit fraction, with a colon rather than a dot before the
            // fraction; it only labels console lines and is never stored with the event.
            get { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ffff"); }
        }

        /// <summary>
        /// The number of different events.
        /// </summary>
        private static readonly int NumberOfDifferentEvents = Enum.GetNames(typeof(ReceivedEvents)).Length;

        /// <summary>
        /// Gets or sets the flags of the events received so far.
        /// </summary>
        public ReceivedEvents Status { get; set; }

        /// <summary>
        /// Gets or sets the event data.
        /// </summary>
        /// <value>
        /// The event data.
        /// </value>
        public Dictionary<string, Stack<DeviceData>> EventData { get; } = new Dictionary<string, Stack<DeviceData>>(NumberOfDifferentEvents);

        /// <summary>
        /// Initializes a new instance of the <see cref="TestServiceCallbackClient"/> class.
        /// </summary>
        public TestServiceCallbackClient()
        {
        }

        /// <summary>
        /// The key is nameof(OnButtonPressed), so lookups use "OnButtonPressed", not the flag name
        /// ButtonPressed.
        /// </summary>
        public void OnButtonPressed(ButtonPressedData data)
        {
            // The header line comes first, then the payload's ToString on an indented line; a null
            // payload interpolates as an empty string instead of throwing.
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnButtonPressed)}");
            System.Console.WriteLine($"\t{data}");

            // Bitwise OR keeps flags from earlier events, so Status becomes the union of every
            // event type seen; a repeat of the same event leaves it unchanged.
            this.Status |= ReceivedEvents.ButtonPressed;

            // Creates the stack lazily on first use, and also replaces an entry set to null, since
            // the dictionary behind the getter-only EventData is still mutable.
            if (!this.EventData.ContainsKey($"{nameof(OnButtonPressed)}") || this.EventData[$"{nameof(OnButtonPressed)}"] == null) this.EventData[$"{nameof(OnButtonPressed)}"] = new Stack<DeviceData>();
            // Push puts the newest event on top, so Peek or Pop returns the latest one while older
            // events of the same type stay below it.
            this.EventData[$"{nameof(OnButtonPressed)}"].Push(data);
        }

        /// <summary>
        /// The stack is typed Stack&lt;DeviceData&gt;, so a reader must cast a popped entry back to
        /// CyclerErrorData to reach its own members.
        /// </summary>
        public void OnCyclerError(CyclerErrorData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnCyclerError)}");
            System.Console.WriteLine($"\t{data}");

            this.Status |= ReceivedEvents.CyclerError;

            if (!this.EventData.ContainsKey($"{nameof(OnCyclerError)}") || this.EventData[$"{nameof(OnCyclerError)}"] == null) this.EventData[$"{nameof(OnCyclerError)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnCyclerError)}"].Push(data);
        }

        /// <summary>
        /// Maintenance info is stored the same way as errors; this handler draws no distinction
        /// between informational and failure events.
        /// </summary>
        public void OnCyclerMaintenanceInfo(CyclerMaintenanceInfoData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnCyclerMaintenanceInfo)}");
            System.Console.WriteLine($"\t{data}");

            this.Status |= ReceivedEvents.CyclerMaintenanceInfo;

            if (!this.EventData.ContainsKey($"{nameof(OnCyclerMaintenanceInfo)}") || this.EventData[$"{nameof(OnCyclerMaintenanceInfo)}"] == null) this.EventData[$"{nameof(OnCyclerMaintenanceInfo)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnCyclerMaintenanceInfo)}"].Push(data);
        }

        /// <summary>
        /// Every debug event is retained, and the stack has no size limit.
        /// </summary>
        public void OnDebugEvent(DebugEventData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnDebugEvent)}");
            System.Console.WriteLine($"\t{data}");

            this.Status |= ReceivedEvents.DebugEvent;

            if (!this.EventData.ContainsKey($"{nameof(OnDebugEvent)}") || this.EventData[$"{nameof(OnDebugEvent)}"] == null) this.EventData[$"{nameof(OnDebugEvent)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnDebugEvent)}"].Push(data);
        }

        /// <summary>
        /// Each start is pushed, so after several restarts the stack holds one entry per start,
        /// newest first.
        /// </summary>
        public void OnDeviceStarted(DeviceStartedData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnDeviceStarted)}");
            System.Console.WriteLine($"\t{data}");

            this.Status |= ReceivedEvents.DeviceStarted;

            if (!this.EventData.ContainsKey($"{nameof(OnDeviceStarted)}") || this.EventData[$"{nameof(OnDeviceStarted)}"] == null) this.EventData[$"{nameof(OnDeviceStarted)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnDeviceStarted)}"].Push(data);
        }

        /// <summary>
        /// The parameter is the base DeviceData type, so no cast is needed when reading this stack
        /// back.
        /// </summary>
        public void OnDigitalPowerOutputError(DeviceData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnDigitalPowerOutputError)}");
            System.Console.WriteLine($"\t{data}");

            this.Status |= ReceivedEvents.DigitalPowerOutputError;

            if (!this.EventData.ContainsKey($"{nameof(OnDigitalPowerOutputError)}") || this.EventData[$"{nameof(OnDigitalPowerOutputError)}"] == null) this.EventData[$"{nameof(OnDigitalPowerOutputError)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnDigitalPowerOutputError)}"].Push(data);
        }

        public void OnFirmwareUpdated(FirmwareUpdatedData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnFirmwareUpdated)}");
            System.Console.WriteLine($"\t{data}");

            // The flag is spelled FirmwareUpdate while the dictionary key is OnFirmwareUpdated, so
            // each must be looked up by its own spelling.
            this.Status |= ReceivedEvents.FirmwareUpdate;

            if (!this.EventData.ContainsKey($"{nameof(OnFirmwareUpdated)}") || this.EventData[$"{nameof(OnFirmwareUpdated)}"] == null) this.EventData[$"{nameof(OnFirmwareUpdated)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnFirmwareUpdated)}"].Push(data);
        }

        /// <summary>
        /// Generic errors get their own stack, separate from the cycler, LED and motor error
        /// stacks.
        /// </summary>
        public void OnGenericError(GenericErrorData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnGenericError)}");
            System.Console.WriteLine($"\t{data}");

            this.Status |= ReceivedEvents.GenericError;

            if (!this.EventData.ContainsKey($"{nameof(OnGenericError)}") || this.EventData[$"{nameof(OnGenericError)}"] == null) this.EventData[$"{nameof(OnGenericError)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnGenericError)}"].Push(data);
        }

        public void OnHomeCompleted(HomeCompletedData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnHomeCompleted)}");
            System.Console.WriteLine($"\t{data}");

            // The flag HomeComplete pairs with the key OnHomeCompleted.
            this.Status |= ReceivedEvents.HomeComplete;

            if (!this.EventData.ContainsKey($"{nameof(OnHomeCompleted)}") || this.EventData[$"{nameof(OnHomeCompleted)}"] == null) this.EventData[$"{nameof(OnHomeCompleted)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnHomeCompleted)}"].Push(data);
        }

        public void OnLEDError(LEDErrorData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnLEDError)}");
            System.Console.WriteLine($"\t{data}");

            // The flag LedError pairs with the key OnLEDError; the casing differs between the two.
            this.Status |= ReceivedEvents.LedError;

            if (!this.EventData.ContainsKey($"{nameof(OnLEDError)}") || this.EventData[$"{nameof(OnLEDError)}"] == null) this.EventData[$"{nameof(OnLEDError)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnLEDError)}"].Push(data);
        }

        /// <summary>
        /// Completions and starts are kept in separate stacks and flags, so matching a start to its
        /// completion is left to whoever reads EventData.
        /// </summary>
        public void OnMotionCompleted(MotionCompletedData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnMotionCompleted)}");
            System.Console.WriteLine($"\t{data}");

            this.Status |= ReceivedEvents.MotionCompleted;

            if (!this.EventData.ContainsKey($"{nameof(OnMotionCompleted)}") || this.EventData[$"{nameof(OnMotionCompleted)}"] == null) this.EventData[$"{nameof(OnMotionCompleted)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnMotionCompleted)}"].Push(data);
        }

        /// <summary>
        /// Takes base DeviceData, like the power-output and ramping-started handlers.
        /// </summary>
        public void OnMotionStarted(DeviceData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnMotionStarted)}");
            System.Console.WriteLine($"\t{data}");

            this.Status |= ReceivedEvents.MotionStarted;

            if (!this.EventData.ContainsKey($"{nameof(OnMotionStarted)}") || this.EventData[$"{nameof(OnMotionStarted)}"] == null) this.EventData[$"{nameof(OnMotionStarted)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnMotionStarted)}"].Push(data);
        }

        /// <summary>
        /// The parameter type is MotorEventData; the event is stored under OnMotorError with the
        /// flag MotorError.
        /// </summary>
        public void OnMotorError(MotorEventData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnMotorError)}");
            System.Console.WriteLine($"\t{data}");

            this.Status |= ReceivedEvents.MotorError;

            if (!this.EventData.ContainsKey($"{nameof(OnMotorError)}") || this.EventData[$"{nameof(OnMotorError)}"] == null) this.EventData[$"{nameof(OnMotorError)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnMotorError)}"].Push(data);
        }

        /// <summary>
        /// Each status change is pushed, so the top of the stack is the latest plate state and the
        /// lower entries give its history.
        /// </summary>
        public void OnPlateStatusChanged(PlateData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnPlateStatusChanged)}");
            System.Console.WriteLine($"\t{data}");

            this.Status |= ReceivedEvents.PlateStatusChanged;

            if (!this.EventData.ContainsKey($"{nameof(OnPlateStatusChanged)}") || this.EventData[$"{nameof(OnPlateStatusChanged)}"] == null) this.EventData[$"{nameof(OnPlateStatusChanged)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnPlateStatusChanged)}"].Push(data);
        }

        /// <summary>
        /// Every temperature sample is kept, in reverse order of arrival.
        /// </summary>
        public void OnTemperatureLogging(TemperatureLoggingData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnTemperatureLogging)}");
            System.Console.WriteLine($"\t{data}");

            this.Status |= ReceivedEvents.TemperatureLogging;

            if (!this.EventData.ContainsKey($"{nameof(OnTemperatureLogging)}") || this.EventData[$"{nameof(OnTemperatureLogging)}"] == null) this.EventData[$"{nameof(OnTemperatureLogging)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnTemperatureLogging)}"].Push(data);
        }

        public void OnTemperatureRampingCompleted(TemperatureRampingCompletedData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnTemperatureRampingCompleted)}");
            System.Console.WriteLine($"\t{data}");

            // The flag TemperatureRampingComplete pairs with the key
            // OnTemperatureRampingCompleted; the spellings differ.
            this.Status |= ReceivedEvents.TemperatureRampingComplete;

            if (!this.EventData.ContainsKey($"{nameof(OnTemperatureRampingCompleted)}") || this.EventData[$"{nameof(OnTemperatureRampingCompleted)}"] == null) this.EventData[$"{nameof(OnTemperatureRampingCompleted)}"] = new Stack<DeviceData>();
            this.EventData[$"{nameof(OnTemperatureRampingCompleted)}"].Push(data);
        }

        /// <summary>
        /// Like the other start events, this handler takes base DeviceData; it sets
        /// TemperatureRampingStarted.
        /// </summary>
        public void OnTemperatureRampingStarted(DeviceData data)
        {
            System.Console.WriteLine($"[{this.CurrentTimestamp}] {nameof(OnTemperatureRampingStarted)}");
            System.Console.WriteLine($"\t{data}");

            this.Status |= ReceivedEvents.TemperatureRampingStarted;

            if (!this.EventData.ContainsKey($"{nameof(OnTemperatureRampingStarted)}") || this.EventData[$"{nameof(OnTemperatureRampingStarted)}"] == null) this.EventData[$"{nameof(OnTemperatureRampingStarted)}"] = new Stack<DeviceData>();
            // After this push, both Status and this stack show that ramping began.
            this.EventData[$"{nameof(OnTemperatureRampingStarted)}"].Push(data);
        }
    }
}
