using System.Linq;

using InstrumentInterface;

namespace InstrumentFunctions.Command
{
    internal sealed class DownloadFirmwareCommand : AbstractCommand<DownloadFirmwareData>
    {
        /// <summary>
        /// The class constructor initializes the base class. 
        /// </summary>
        public DownloadFirmwareCommand(DownloadFirmwareData data)
            : base(Opcode.DownlaodFirmware, MessageLength.StartMotorPositionMoveRequest, MessageLength.GetVersionRequest, data)
        { }

        /// <summary>
        /// Parses response received from hardware. 
        /// </summary>
        /// <param name="bData">The data portion from the hardware response.</param>
        /// <returns>The return value signifies if parsing was successful or not.</returns>
        public override eRETURN_VALUES ParseResponse(byte[] bData)
        {
            return eRETURN_VALUES.ESUCCESS;
        }

        public override int Execute()
        {
            return LibraryManager.DownloadFirmware(data);
        }
    }
}
