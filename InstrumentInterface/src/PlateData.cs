/*
 * Data-contract record carrying only a plate detection status; the constructor passes its eDevice
 * to the DeviceData base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class PlateData : DeviceData {
        public PlateData(eDevice device) : base(device) {
        }

        [DataMember]
        public eDetectionStatus plateDetectionStatus { get; set; }
    } //end class PlateData
} //end namespace InstrumentInterface
