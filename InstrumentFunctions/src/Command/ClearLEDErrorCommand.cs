using System.Linq;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class ClearLEDErrorCommand : AbstractCommand<ClearLEDErrorData>
    {
        /// <summary>
        /// The class constructor initializes the base class. 
        /// </summary>
        public ClearLEDErrorCommand( ClearLEDErrorData data) 
            : base( Opcode.ClearLEDError, MessageLength.GetVersionRequest, MessageLength.RestartDeviceRequest, data) 
        { }

        /// <summary>
        /// Parses response received from hardware. 
        /// </summary>
        /// <param name="bData">The data portion from the hardware response.</param>
        /// <returns>The return value signifies if parsing was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.ResultCode = (eResultCode)bData[3];

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n", "IF_Lib", data.deviceID.ToString(), data.ResultCode.ToString()));
            
            return eRETURN_VALUES.ESUCCESS;
        }
    }
}
