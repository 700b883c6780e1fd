/*
 * This registration variant sends nothing and reports success for every request, whatever it
 * contains.
 */
using Flash.Connectors.SuiteConnector.Abstractions.Api.RegisterInstrument;


namespace Flash.Connectors.SuiteConnector.Core.Api.RegisterInstrument;

internal class RegisterInstrumentSimulationApiService : IRegisterInstrumentApiService
{
    public async Task<bool> RegisterInstrumentAsync(RegisterInstrumentRequest param)
    {
        return true;
    }
}
