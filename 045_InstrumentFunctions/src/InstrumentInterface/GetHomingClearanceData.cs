using System.Runtime.Serialization;

namespace InstrumentInterface
{
	[DataContract]
	public class GetHomingClearanceData : DeviceData
	{
	    public enum eClearanceStatus : byte
	    {
	        CLEAR_TO_HOME           = 0,
	        OBSTACLE_IN_THE_WAY     = 1,
	    }
        [DataMember]
        public eResultCode ResultCode { get; set; }
        [DataMember]
        public eClearanceStatus ClearanceStatus { get; set; }

        public GetHomingClearanceData(eDevice device) : base(device) { }
    }
}
