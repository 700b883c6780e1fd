/*
 * Decodes the device's reply to the cycler-cartridge serial number request. The result code and a
 * fixed 14-byte serial number are stored on the shared data object and logged, and the base is
 * given request length 3 and response length 18 from MessageLength.
 */
using InstrumentInterface;
using System;
using System.Text;

namespace InstrumentFunctions.Command {
    internal sealed class GetCyclerCartridgeSerialNumberCommand : AbstractCommand<GetCyclerCartridgeSerialNumberData> {
        //*******************************************************************
        public GetCyclerCartridgeSerialNumberCommand(GetCyclerCartridgeSerialNumberData data)
            : base(Opcode.GetCyclerCartridgeSerialNumber,
            MessageLength.GetVersionRequest,
            MessageLength.GetCyclerCartridgeSerialNumberResponse, data) {
        }
        //*******************************************************************
        public override eRETURN_VALUES ParseResponse(byte[] bData) {
            sbyte[] serialNumber = new sbyte[14];
            // Buffer.BlockCopy copies raw bytes, so the 14 bytes after ResponseOffset.Data land
            // unchanged in the sbyte array; a reply too short for that range makes it throw before
            // anything is stored.
            System.Buffer.BlockCopy(bData, ResponseOffset.Data, serialNumber, 0, serialNumber.Length);
            data.ResultCode = (eResultCode)bData[ResponseOffset.Result];
            data.CyclerCartridgeSerialNumber = serialNumber;
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", m_ControllerLibName, data.deviceID, data.ResultCode));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Serial Number = {2}", m_ControllerLibName, data.deviceID, (new ASCIIEncoding().GetString((byte[])(Array)serialNumber).Trim('\0').Trim())));
            return eRETURN_VALUES.ESUCCESS;
        }
        //*******************************************************************
    }
}
