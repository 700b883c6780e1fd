/*
 * Returns the cycler state as a set of bit flags, along with the shared result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class CyclerStatusData : DeviceData
    {
        /// <summary>
        /// Bits combine; for example, 0x06 means hardware initialized and power enabled, with no
        /// error and no maintenance running.
        /// </summary>
        [System.Flags]
        public enum CyclerStatusBit : byte
        {
              CYCLER_IS_IN_ERROR_STATE              = (0x01)
            , CYCLER_HARDWARE_INITIALIZED           = (0x02)
            , CYCLER_POWER_ENABLED                  = (0x04)
            , INTERNAL_CYCLER_MAINTENANCE_RUNING    = (0x08)
        }


        [DataMember]
        public eResultCode             ResultCode { get; set; }
        [DataMember]
        public CyclerStatusBit     cyclerStatus { get; set; }

        public CyclerStatusData(eDevice device) : base(device) { }
    }
}
