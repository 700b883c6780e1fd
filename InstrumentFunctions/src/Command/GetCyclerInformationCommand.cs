/*
 * Decodes the cycler information reply into a CyclerInformationData object: result code, block
 * type, firmware version, serial number and two 32-bit counters. Only ParseResponse is overridden,
 * so the request goes out with no payload of its own. ParseResponse reads fixed offsets from bData
 * and writes them into the data object that the caller passed to the constructor. The multi-byte
 * counters arrive most significant byte first and are reordered before BitConverter reads them.
 */
using System;
using System.Linq;
using System.Text;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class GetCyclerInformationCommand : AbstractCommand<CyclerInformationData>
    {
        #region Constructor

        /// <summary>
        /// Class constructor that initializes the base class.
        /// </summary>
        /// <param name="data">The object containing the necessary information to perform the async operation.</param>
        public GetCyclerInformationCommand(CyclerInformationData data)
            : base(Opcode.GetCyclerInformation, MessageLength.GetVersionRequest, MessageLength.GetCyclerInformationResponse, data)
        { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Parses incoming hardware data into the member object.
        /// </summary>
        /// <param name="bData">The incoming hardware data to parse.</param>
        /// <returns>The return result denotes whether the operation was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            // Buffer.BlockCopy copies raw bytes, so the 20 serial bytes at offsets 8 to 27 land in
            // this sbyte array unchanged.
            sbyte[] serialNumber = new sbyte[20];

            byte[] duration = new byte[4];

            byte[] temperaturechanges = new byte[4];

            Buffer.BlockCopy(bData, 8, serialNumber, 0, serialNumber.Length);

            Buffer.BlockCopy(bData, 28, duration, 0, duration.Length);

            Buffer.BlockCopy(bData, 32, temperaturechanges, 0, temperaturechanges.Length);

            // The counters at offsets 28 and 32 are big-endian on the wire; reversing them on a
            // little-endian host lets ToUInt32 read, for example, 00 00 01 2C as 300.
            if ( BitConverter.IsLittleEndian )
            {
                Array.Reverse(duration);

                Array.Reverse(temperaturechanges);
            }

            data.result = (eResultCode)bData[3];

            // Assembled by shifting rather than with BitConverter, so no reversal is needed: 0x01
            // followed by 0x02 gives 258.
            data.cyclerBlockType = (ushort)((bData[4] << 8) | bData[5]);

            data.firmwareMajorVer = bData[6];

            data.firmwareMinorVer = bData[7];

            data.serialNumber = serialNumber;

            data.dutyMinutes = BitConverter.ToUInt32(duration, 0);

            data.temperatureChanges = BitConverter.ToUInt32(temperaturechanges, 0);

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", "IF_Lib", data.deviceID.ToString(), data.result.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Cycler Block Type = {2}", "IF_Lib", data.deviceID.ToString(), data.cyclerBlockType.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Firmware Major Version = {2}", "IF_Lib", data.deviceID.ToString(), data.firmwareMajorVer.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Firmware Minor Version = {2}", "IF_Lib", data.deviceID.ToString(), data.firmwareMinorVer.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Duty Minutes = {2}", "IF_Lib", data.deviceID.ToString(), data.dutyMinutes.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Temperature Changes = {2}", "IF_Lib", data.deviceID.ToString(), data.temperatureChanges));
            // The (byte[])(Array) cast reinterprets the sbyte array as bytes without copying it;
            // trailing NULs are trimmed first, then whitespace.
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Serial Number = {2}", "IF_Lib", data.deviceID.ToString(), Encoding.ASCII.GetString((byte[])(Array)serialNumber).Trim('\0').Trim()));

            return eRETURN_VALUES.ESUCCESS;
        }

        #endregion
    }
}
