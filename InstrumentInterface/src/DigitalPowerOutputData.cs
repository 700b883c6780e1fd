/*
 * Sets a digital power output to a requested state and returns a result code for the request.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class DigitalPowerOutputData : DeviceData
    {
        /// <summary>
        /// 0x10 rejects the requested output state. The driver names are aliases, so
        /// eSetDigitalPowerOutput_Ok equals SUCCESS and ERR_OUT_OF_RANGE equals
        /// INVALID_POWER_OUTPUT_STATE, and comparing with either name gives the same result.
        /// </summary>
        public enum eSetDigitalPowerOutputResultCode : byte
        {
            SUCCESS                             = 0x00,
            GENERIC_ERROR                       = 0x01,
            INVALID_COMMAND_FOR_DEVICE          = 0x02,
            COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03,
            DEVICE_BUSY                         = 0x04,
            INVALID_POWER_OUTPUT_STATE          = 0x10,

            // names used by the drivers
            eSetDigitalPowerOutput_Ok = SUCCESS,
            ERR_OUT_OF_RANGE = INVALID_POWER_OUTPUT_STATE,
        }


        [DataMember]
        public eSetDigitalPowerOutputResultCode ResultCode { get; set; }
        [DataMember]
        public eDigitalPowerOutputStatus digitalPowerOutputState { get; set; }


        public DigitalPowerOutputData(eDevice device) : base(device) { }
    }
}
