namespace InstrumentFunctions
{
    /// <summary>
    /// This class is the container for the event information. It is hand over to the event listener, so he gets informed,
    /// where the event occurs (device) and what is the event´s information.
    /// </summary>
    public class EventData
    {
        ///<summary>
        /// Origination device of this event
        ///</summary>
        public InstrumentInterface.eDevice Device { get; set; }

        /// <summary>
        /// The reason/information from the device/event.
        /// </summary>
        public byte[] IncomingEventData { get; set; }
    }
}
