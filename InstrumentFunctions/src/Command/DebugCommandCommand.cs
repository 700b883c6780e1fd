using System;
using System.Text;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class DebugCommandCommand : AbstractCommand<DebugCommandData>
    {
        #region Constructor

        /// <summary>
        /// Class constructor that initializes the base class.
        /// </summary>
        /// <param name="data">The object containing the necessary information to perform the async operation.</param>
        public DebugCommandCommand(DebugCommandData data)
            : base(Opcode.DebugCommand, MessageLength.DebugCommandRequest, MessageLength.DebugCommandResponse, data)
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
            eRETURN_VALUES ret = eRETURN_VALUES.TERMINATED;

            data.ResultCode = (DebugCommandData.eDebugResultCode)bData[3];

            data.DebugData = new byte[ResponseLength];

            try
            {
                for (int iIndex = 4; iIndex < 74; iIndex++)
                {
                    data.DebugData[iIndex - 4] = bData[iIndex];
                }

                ret = eRETURN_VALUES.ESUCCESS;
            }
            catch (Exception ex)
            {
                m_logger.LogException(ex);

                ret = eRETURN_VALUES.INVALIDDATA;
            }

            return ret;
        }

        /// <summary>
        /// Fills the request with the debug data.
        /// </summary>
        /// <param name="request">The array to be filled.</param>
        protected override void FillRequest(byte[] request)
        {
            try
            {
                Buffer.BlockCopy(data.DebugData, 0, request, 3, data.DebugData.Length);
            }
            catch (Exception ex)
            {
                m_logger.LogException(ex);
            }

            m_logger.LogVerbose(string.Format("{0} [{1}] [-->] Debug Data = {2}", "IF_Lib", data.deviceID.ToString(), System.Text.Encoding.ASCII.GetString(request)));
        }

        #endregion
    }
}
