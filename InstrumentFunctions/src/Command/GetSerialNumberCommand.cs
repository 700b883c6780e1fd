using System;
using System.Linq;
using System.Text;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class GetSerialNumberCommand : AbstractCommand<GetSerialNumberData>
    {
        /// <summary>
        /// The class constructor initializes the base class. 
        /// </summary>
        public GetSerialNumberCommand(GetSerialNumberData data) 
            : base(Opcode.GetSerialNumber, MessageLength.GetVersionRequest, MessageLength.GetSerialNumberResponse, data) 
        { }

        /// <summary>
        /// Parses response received from hardware. 
        /// </summary>
        /// <param name="bData">The data portion from the hardware response.</param>
        /// <returns>The return value signifies if parsing was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            sbyte[] serialNumber = new sbyte[29];

            Buffer.BlockCopy(bData, 4, serialNumber, 0, serialNumber.Length);

            data.ResultCode = (GetSerialNumberData.eGetSerialNumberResultCode)bData[3];

            data.serialNumber = serialNumber;

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Result Code = {2}", "IF_Lib", data.deviceID.ToString(), data.ResultCode.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Serial Number = {2} \n", "IF_Lib", data.deviceID.ToString(), Encoding.ASCII.GetString((byte[])(Array)serialNumber).Trim('\0').Trim()));
            
            return eRETURN_VALUES.ESUCCESS;
        }
    }
}
