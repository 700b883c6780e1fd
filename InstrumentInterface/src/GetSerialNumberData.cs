/*
 * Returns a device's serial number as signed bytes, with a result code.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
	[DataContract]
	public class GetSerialNumberData : DeviceData
	{
        /// <summary>
        /// 0x10 means no serial number is stored. ERR_DEVICE_IN_SERVICE_MODE (0x11) is a separate
        /// value, not an alias.
        /// </summary>
        public enum eGetSerialNumberResultCode : byte
        {
              SUCCESS                             = 0x00,
              GENERIC_ERROR                       = 0x01,
              INVALID_COMMAND_FOR_DEVICE          = 0x02,
              COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03,
              DEVICE_BUSY                         = 0x04,
              NO_SERIAL_NUMBER_STORED             = 0x10,

              // names used by the drivers
              eGetSerialNumber_Ok = SUCCESS,
              eGetSerialNumber_NotFound = NO_SERIAL_NUMBER_STORED,
              ERR_DEVICE_IN_SERVICE_MODE = 0x11,
        }


        [DataMember]
        public eGetSerialNumberResultCode ResultCode { get; set; }
        /// <summary>
        /// These are signed bytes, so values above 127 read as negative; the array is null until it
        /// is set.
        /// </summary>
        [DataMember]
        public sbyte[] serialNumber { get; set; }

        public GetSerialNumberData(eDevice device) : base(device) { }
	}
}
