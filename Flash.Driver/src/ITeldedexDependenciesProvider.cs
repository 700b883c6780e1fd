namespace Flash.Driver;

/// <summary>
/// Hands the instrument function (the CANopen bus or its stand-in) to the Teldedex device drivers.
/// </summary>
public interface ITeldedexDependenciesProvider
{
    InstrumentInterface.InstrumentFunction InstrumentFunction { get; }
}
