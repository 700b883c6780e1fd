/*
 * Sends a cycler maintenance action and returns its outcome. processID chooses the action, such as
 * starting or aborting adjustment or calibration or enabling the cartridge, and ResultCode reports
 * the reply.
 */
using System.Runtime.Serialization;

namespace InstrumentInterface
{
    [DataContract]
    public class CyclerMaintenanceData : DeviceData
    {
        /// <summary>
        /// START_ADJUSTMENT_PROCESS is 0, so a new instance whose processID is never set asks to
        /// start an adjustment.
        /// </summary>
        public enum eProcessID : byte
        {
              START_ADJUSTMENT_PROCESS          = 0x00
            , ABORT_ONGOING_ADJUSTMENT_PROCESS  = 0x01
            , START_CALIBRATION_PROCESS         = 0x02
            , ABORT_ONGOING_CALIBRATION_PROCESS = 0x03
            , START_READOUT_ACTUAL_ADJUSTMENT_VALUES = 0x04
            , ENABLE_CYCLER_CARTRIDGE                = 0x05
            , DISABLE_CYCLER_CARTRIDGE               = 0x06
        }

        /// <summary>
        /// INVALID_PROCESS_ID (0x10) is the only code beyond the shared 0x00 to 0x04 set.
        /// </summary>
        public enum eCyclerMaintenanceResult : byte
        {
              SUCCESS                             = 0x00
            , GENERIC_ERROR                       = 0x01
            , INVALID_COMMAND_FOR_DEVICE          = 0x02
            , COMMAND_NOT_ALLOWED_IN_CURRENT_STATE= 0x03
            , DEVICE_BUSY                         = 0x04
            , INVALID_PROCESS_ID                  = 0x10
        }

        [DataMember]
        public eProcessID      processID { get; set; }
        [DataMember]
        public eCyclerMaintenanceResult ResultCode { get; set; }


        public CyclerMaintenanceData(eDevice device) : base(device) { }
    }
}
