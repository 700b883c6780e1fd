/*
 * Decodes the device's version reply into the shared GetVersionData object and records the
 * reported protocol version in LibraryManager's device table for that deviceID. The reply is
 * accepted only when that protocol version is 10. The class does not override FillRequest, so only
 * the opcode and the two MessageLength values given to the base constructor shape the request.
 */
using System;
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class GetVersionCommand : AbstractCommand<GetVersionData>
    {
        public GetVersionCommand(GetVersionData data) :
            base(Opcode.GetVersion, MessageLength.GetVersionRequest, MessageLength.StoreParameterRequest, data)
        {
        }

        /// <summary>
        /// Reply bytes 3 to 8 hold the result, the major, minor and patch bytes, and a two-byte
        /// protocol version sent high byte first; for example, bytes 7 and 8 of 0x00 and 0x0A give
        /// 10.
        /// </summary>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.result = (eResultCode)bData[3];
            data.firmwareMajorVer = bData[4];
            data.firmwareMinorVer = bData[5];
            data.firmwarePatchVer = bData[6];
            data.implProtocolVer = (ushort)((bData[7] << 8) | bData[8]);
            // The device table is updated before the check below, so a mismatching protocol
            // version is still stored for the device.
            LibraryManager.m_deviceTable[(ushort)data.deviceID].m_ProtocolVersion = data.implProtocolVer;

            // Any protocol version other than 10 makes the call return INVALIDDATA, and both
            // branches write the same log lines.
            if (data.implProtocolVer != 10)
            {
                m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Version = {2}.{3}.{4}.{5}", "IF_Lib", data.deviceID, data.firmwareMajorVer, data.firmwareMinorVer, data.firmwarePatchVer, data.implProtocolVer));
                m_logger.LogInfo(string.Format("{0} [{1}] [<--] Result = {2}", "IF_Lib", data.deviceID, data.result));
                return eRETURN_VALUES.INVALIDDATA;
            }
            
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Version = {2}.{3}.{4}.{5}", "IF_Lib", data.deviceID, data.firmwareMajorVer, data.firmwareMinorVer, data.firmwarePatchVer, data.implProtocolVer));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Result = {2}", "IF_Lib", data.deviceID, data.result));
            return eRETURN_VALUES.ESUCCESS;
        }
    }
}
