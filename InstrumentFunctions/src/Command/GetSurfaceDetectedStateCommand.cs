using System.Linq;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class GetSurfaceDetectedStateCommand : AbstractCommand<SurfaceDetectedStateData>
    {
        /// <summary>
        /// The class constructor initializes the base class. 
        /// </summary>
        public GetSurfaceDetectedStateCommand(SurfaceDetectedStateData data)
            : base(Opcode.GetSurfaceDetectedState, MessageLength.GetVersionRequest, MessageLength.ReadParameterRequest, data) 
        { }

        /// <summary>
        /// Parses response received from hardware. 
        /// </summary>
        /// <param name="bData">The data portion from the hardware response.</param>
        /// <returns>The return value signifies if parsing was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            data.ResultCode = (eResultCode)bData[3];

            data.surfaceDetected = (SurfaceDetectedStateData.eSurfaceDetectedState)bData[4];

            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Received Result Code = {2}", "IF_Lib", data.deviceID.ToString(), data.ResultCode.ToString()));
            m_logger.LogInfo(string.Format("{0} [{1}] [<--] Surface Detected = {2}\n", "IF_Lib", data.deviceID.ToString(), data.surfaceDetected.ToString()));
            
            return eRETURN_VALUES.ESUCCESS;
        }
    }
}
