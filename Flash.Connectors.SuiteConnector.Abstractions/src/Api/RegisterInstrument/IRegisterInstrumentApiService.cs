/*
 * Contract for registering the instrument with the suite from a RegisterInstrumentRequest,
 * reporting success as a bool rather than a response code.
 */
using Flash.Common.ServiceResponse;

namespace Flash.Connectors.SuiteConnector.Abstractions.Api.RegisterInstrument
{
    public interface IRegisterInstrumentApiService
    {
        /// <summary>
        /// Send request to register instrument in Suite.
        /// </summary>
        /// <param name="param"> Instance of RegisterInstrumentRequest.</param>
        /// <returns>True if register succeeded, false otherwise</returns>
        Task<bool> RegisterInstrumentAsync(RegisterInstrumentRequest param);
    }
}
