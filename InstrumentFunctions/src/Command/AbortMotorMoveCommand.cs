/*
 * Builds the abort-motor-move request via the command base, then copies the reply's one-byte
 * result code into the data, logs it and returns success.
 */
using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    sealed class AbortMotorMoveCommand : AbstractCommand<AbortMotorMoveData>
    {
        public AbortMotorMoveCommand(AbortMotorMoveData data)
            : base(Opcode.AbortMotorMove,
                  MessageLength.GetVersionRequest,
                  MessageLength.RestartDeviceRequest,
                  data)
        {
        }

        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            // Needs at least four bytes in bData; any byte value is cast, whether or not the enum
            // names it.
            data.ResultCode = (AbortMotorMoveData.eAbortMotorMove)bData[3];
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}\n",
                nameof(IF_Lib),
                data.deviceID,
                data.ResultCode));
            return eRETURN_VALUES.ESUCCESS;
        }
    }
}
