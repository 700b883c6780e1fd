/*
 * Asks whether the path to home is clear or an obstacle is in the way, returning the clearance
 * status with the shared result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
	[DataContract]
	public class GetHomingClearanceData : DeviceData
	{
	    /// <summary>
	    /// eCLEARANCE_CLEARED aliases CLEAR_TO_HOME, value 0.
	    /// </summary>
	    public enum eClearanceStatus : byte
	    {
	        CLEAR_TO_HOME           = 0,
	        OBSTACLE_IN_THE_WAY     = 1,

            // names used by the drivers
            eCLEARANCE_CLEARED = CLEAR_TO_HOME,
	    }
        [DataMember]
        public eResultCode ResultCode { get; set; }
        [DataMember]
        public eClearanceStatus ClearanceStatus { get; set; }

        public GetHomingClearanceData(eDevice device) : base(device) { }
    }
}
