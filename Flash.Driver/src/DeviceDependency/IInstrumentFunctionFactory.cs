using Flash.Common.Configuration.InstrumentSettings;
using InstrumentInterface;

namespace Flash.Driver.DeviceDependency;

/// <summary>
/// Gives the instrument function (the bus to the firmware nodes) of the kind the instrument settings choose.
/// </summary>
public interface IInstrumentFunctionFactory
{
    InstrumentFunction Create(InstrumentInterfaceType instrumentInterfaceType);
}
