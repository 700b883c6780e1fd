/*
 * Requests enabling or disabling a cycler's power and returns the shared result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class CyclerPowerStateData : DeviceData
    {
        /// <summary>
        /// ENABLE is 0, so a new instance asks to enable unless powerState is set.
        /// </summary>
        public enum eCyclerPowerState : byte
        {
            ENABLE                  = 0x00,
            DISABLE                 = 0x01,
        }

        [DataMember]
        public eCyclerPowerState powerState { get; set; }
        [DataMember]
        public eResultCode       result     { get; set; }


        public CyclerPowerStateData(eDevice device) : base(device) { }
    }
}
