/*
 * Data-contract record for setting a visual status group's colour: a group ID and red, green and
 * blue intensities of 0–255 each. The constructor passes its eDevice to the base constructor.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class SetVisualStatusInformationData : DeviceData {
        public SetVisualStatusInformationData(eDevice device) : base(device) {
        }

        [DataMember]
        public byte GroupID { get; set; }

        [DataMember]
        public byte intensityValueRed { get; set; }

        [DataMember]
        public byte intensityValueGreen { get; set; }

        [DataMember]
        public byte intensityValueBlue { get; set; }

        /// <summary>
        /// The result type comes from GetVisualStatusInformationData, so setting and getting share
        /// one code list.
        /// </summary>
        [DataMember]
        public GetVisualStatusInformationData.VisualStatusInformationResult ResultCode { get; set; }
    } //end class SetVisualStatusInformationData
} //end namespace InstrumentInterface
