/*
 * Contract for testing the suite connection with the given settings. The returned
 * TestConnectionResult can be mapped to a response code through ToServiceResponseCode.
 */
using Flash.DataModel.Suite;

namespace Flash.Connectors.SuiteConnector.Abstractions.Api
{
    public interface ISuiteConnectionTesterClient
    {
        /// <summary>
        /// Test connection to the BtAPI.
        /// </summary>
        /// <param name="config">Configurations for connection.</param>
        /// <param name="testUrl">Checks if the url parameter is not empty.</param>
        /// <returns>TestConnectionResult instance which has StatusCode.</returns>
        Task<TestConnectionResult> TestConnectionAsync(SuiteConnectionSettings config, bool testUrl);
    }
}
