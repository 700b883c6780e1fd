/*
 * Data-contract record for a device restart, holding an options byte and an eResultCode; the
 * constructor passes its eDevice to the DeviceData base constructor.
 */
#region

using System;
using System.Runtime.Serialization;

#endregion

namespace InstrumentInterface {
    [DataContract]
    public class RestartDeviceData : DeviceData {
        [Flags]
        public enum eDeviceRestartData : byte {
            EXEC_FW_UPDATE_ON_RESTART = 0x01,
        } //end enum


        public RestartDeviceData(eDevice device) : base(device) {
        }

        /// <summary>
        /// options is a plain byte, so an eDeviceRestartData flag must be cast to byte before it is
        /// assigned.
        /// </summary>
        [DataMember]
        public byte options { get; set; }

        [DataMember]
        public eResultCode result { get; set; }
    } //end class RestartDeviceData
} //end namespace InstrumentInterface
