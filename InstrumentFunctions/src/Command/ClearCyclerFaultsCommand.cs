using InstrumentInterface;
using System.Collections.Concurrent;
using System.Net.Sockets;

namespace InstrumentFunctions.Command
{
    /// <summary>
    /// Command that clears the faults of a cycler.
    /// </summary>
    sealed class ClearCyclerFaultsCommand : AbstractCommand<ClearFaultData>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClearCyclerFaultsCommand"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public ClearCyclerFaultsCommand(ClearFaultData data)
            : base(Opcode.ClearCyclerFaults,
                   MessageLength.GetVersionRequest,
                   MessageLength.RestartDeviceRequest,
                   data)
        {
        }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.result = (eResultCode)bData[3];
            m_logger.LogInfo($"{nameof(IF_Lib)} [{data.deviceID}] [<--] Received Result Code = {data.result}\n");
            return eRETURN_VALUES.ESUCCESS;
        }
    }
}
