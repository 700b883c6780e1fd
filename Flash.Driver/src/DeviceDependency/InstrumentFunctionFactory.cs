using System;
using System.Collections.Concurrent;
using Flash.Common.Configuration.InstrumentSettings;
using InstrumentFunctions;
using InstrumentInterface;

namespace Flash.Driver.DeviceDependency;

/// <summary>
/// LinuxCanOpen gives the CANopen library (CO_LIB.so); FakeInstrumentFunction and Simulation give the
/// in-process <see cref="FakeInstrumentFunction"/>. Like the native library, each kind of bus exists once per
/// process: every caller of <see cref="Create"/> gets the same instance.
/// </summary>
public class InstrumentFunctionFactory : IInstrumentFunctionFactory
{
    private static readonly ConcurrentDictionary<InstrumentInterfaceType, Lazy<InstrumentFunction>> Instances = new();

    public InstrumentFunction Create(InstrumentInterfaceType instrumentInterfaceType)
    {
        var kind = instrumentInterfaceType == InstrumentInterfaceType.Simulation
            ? InstrumentInterfaceType.FakeInstrumentFunction
            : instrumentInterfaceType;

        return Instances.GetOrAdd(kind, type => new Lazy<InstrumentFunction>(() => type switch
        {
            InstrumentInterfaceType.LinuxCanOpen => new LinuxCanOpenInstrument(),
            InstrumentInterfaceType.FakeInstrumentFunction => new FakeInstrumentFunction(),
            _ => throw new ArgumentOutOfRangeException(nameof(instrumentInterfaceType), instrumentInterfaceType, "Unknown instrument interface")
        })).Value;
    }
}
