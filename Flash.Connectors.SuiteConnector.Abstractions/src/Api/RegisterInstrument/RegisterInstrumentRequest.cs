/*
 * Plain settable data describing the instrument, passed to RegisterInstrumentAsync to register it
 * with the suite.
 */
using Flash.Common.Instrument;

namespace Flash.Connectors.SuiteConnector.Abstractions.Api.RegisterInstrument
{
    public class RegisterInstrumentRequest
    {
        public InstrumentType InstrumentType { get; set; }

        public InstrumentVersion InstrumentVersion { get; set; }

        public string ControlSoftwareVersion { get; set; }

        public string DeviceName { get; set; }

        public string SerialNumber { get; set; }
    }
}
