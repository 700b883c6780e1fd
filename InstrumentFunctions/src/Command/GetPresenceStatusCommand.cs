using System.Linq;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class GetPresenceStatusCommand : AbstractCommand<PresenceStatusData>
    {
        /// <summary>
        /// The class constructor initializes the base class. 
        /// </summary>
        public GetPresenceStatusCommand(PresenceStatusData data) 
            : base(Opcode.GetPresenceStatus, MessageLength.GetVersionRequest, MessageLength.ReadParameterRequest, data) 
        { }

        /// <summary>
        /// Parses response received from hardware. 
        /// </summary>
        /// <param name="bData">The data portion from the hardware response.</param>
        /// <returns>The return value signifies if parsing was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.ResultCode = (eResultCode)bData[3];

            data.PlateDetectionStatus = (eDetectionStatus)bData[4];

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", "IF_Lib", data.deviceID.ToString(), data.ResultCode.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Surface Detected = {2}\n", "IF_Lib", data.deviceID.ToString(), data.PlateDetectionStatus.ToString()));

            return eRETURN_VALUES.ESUCCESS;
        }
    }
}
