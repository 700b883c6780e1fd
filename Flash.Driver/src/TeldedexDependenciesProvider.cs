/*
 * Reads the instrument interface settings from the cache and builds an instrument function from
 * them, so each new provider instance calls the factory again.
 */
using InstrumentInterface;
using Talbetra.Flash.Driver;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Driver.DeviceDependency;
using Flash.Storages.Cache.Abstractions;

namespace Flash.Driver;

public class TeldedexDependenciesProvider : ITeldedexDependenciesProvider
{
    public TeldedexDependenciesProvider(IInstrumentFunctionFactory instrumentFunctionFactory, ICacheService cache)
    {
        var instrumentFunctionJson = cache.GetInstrumentSettingsJson();
        var instrumentInterfaceJson = instrumentFunctionJson.InstrumentInterface;

        var instrumentFunction = instrumentFunctionFactory.Create(instrumentInterfaceJson);

        InstrumentFunction = instrumentFunction;
    }

    public InstrumentInterface.InstrumentFunction InstrumentFunction { get; }
}
