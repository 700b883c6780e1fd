/*
 * Extends ICommand with a target device, opcode, request bytes, expected response length and two
 * response parsers that return eRETURN_VALUES.
 */
namespace InstrumentFunctions
{
    namespace Command
    {
        interface IInstrumentCommand : ICommand
        {
            InstrumentInterface.eDevice Device { get; }
            int DeviceID { get; }
            Opcode Opcode { get; }
            byte[] Request { get; }
            int ResponseLength { get; }

            InstrumentInterface.eRETURN_VALUES ParseResponse(byte[] bData);
            InstrumentInterface.eRETURN_VALUES ParseResponseControl();
        }
    }
}
