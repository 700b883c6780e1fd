/*
 * Checks a suite address with a GET on Url + "test-connection" and turns every outcome, including
 * exceptions, into a TestConnectionResult, so callers always get a status code back. The two
 * public methods differ only in the shared client they use and in the isJWTget flag. The
 * authorized method uses the suite client with isJWTget true, and the other uses the test-suite
 * client with it false. Both skip the common headers.
 */
using System.Net;
using System.Net.Http;
using Talbetra.Flash.Common.Logger;
using Flash.Connectors.SuiteConnector.Abstractions.Api;
using Flash.Connectors.SuiteConnector.Abstractions.Api.TestConnection;
using Flash.Connectors.SuiteConnector.Core.Client;
using Flash.DataModel.Suite;

namespace Flash.Connectors.SuiteConnector.Core.Api.TestConnection;

internal class TestConnectionService : ITestConnectionService
{
	private const string TEST_URL = "test-connection";
    private readonly ICommonHttpClient<TestSuiteApiClient, TestConnectionService> _testSuiteHttpClient;
    private readonly ICommonHttpClient<SuiteApiClient, TestConnectionService> _suiteHttpClient;
    private readonly ICSWLogger _logger;

    public TestConnectionService(
        ICommonHttpClient<TestSuiteApiClient, TestConnectionService> testSuiteHttpClient,
        ICommonHttpClient<SuiteApiClient, TestConnectionService> suiteHttpClient,
        ICSWLogger logger)
	{
        _testSuiteHttpClient = testSuiteHttpClient;
        _suiteHttpClient = suiteHttpClient;
        _logger = logger;
    }


    public async Task<TestConnectionResult> TestConnectionWithAuthorizationAsync(SuiteConnectionSettings testConnectionSettings, CancellationToken ct)
    {
        var uri = testConnectionSettings.Url + TEST_URL;
        try
        {
            // Content and IsAcceptVersion come back from the shared client already filled and are
            // copied into the result unchanged.
            var response = await _suiteHttpClient.SendGetAsync<string>(uri, isJWTget: true, isApplyCommonHeaders: false,
                    acceptedStatusCodes: null, ignoreUnknownContentType: false, cancellationToken: ct);

            _logger.LogDebug($"Connection check - examine connected suite address - succeeded. " +
                $"StatusCode: {response.StatusCode}, AcceptVersion: {response.IsAcceptVersion}, Content:{response.Content}.");
            
            return new TestConnectionResult(response.StatusCode, response.Content, response.IsAcceptVersion);
        }
        catch (HttpRequestException we)
        {
            _logger.LogError($"Connection check - examine connected suite address - fail. " +
                $"StatusCode: {we.StatusCode}, Message: {we.Message}");

            // HttpRequestException has no status when no reply arrived, such as a refused
            // connection or a failed name lookup, and those cases are reported as 503.
            var status = we.StatusCode ?? HttpStatusCode.ServiceUnavailable;
            return new TestConnectionResult(status, we.Message, false);
        }
        catch (TaskCanceledException tc)
        {
            // A timeout, or a cancellation through ct, lands here and is also reported as 503,
            // with the exception message as the content.
            _logger.LogError($"Connection check - examine new suite address - fail. Message: {tc.Message}");
            return new TestConnectionResult(HttpStatusCode.ServiceUnavailable, tc.Message, false);
        }
        catch (Exception ex)
        {
            _logger.LogException($"Connection check - examine connected suite address - fail.", ex);
            // Any other failure also becomes 503, with the message as content and the version flag
            // false.
            return new TestConnectionResult(HttpStatusCode.ServiceUnavailable, ex.Message, false);
        }
    }

    public async Task<TestConnectionResult> TestConnectionWithoutAuthorizationAsync(SuiteConnectionSettings testConnectionSettings, CancellationToken ct)
    {
        var uri = testConnectionSettings.Url + TEST_URL; 
        try
        {
            // The test-suite client is a separate named client ("testSuite"), so its settings are
            // kept apart from those of the connected-suite client.
            var response = await _testSuiteHttpClient.SendGetAsync<string>(uri, isJWTget: false, isApplyCommonHeaders: false,
                        acceptedStatusCodes: null, ignoreUnknownContentType: false, cancellationToken: ct);

            _logger.LogDebug($"Connection check - examine new suite address - succeeded. " +
                $"StatusCode: {response.StatusCode}, AcceptVersion: {response.IsAcceptVersion}, Content:{response.Content}.");

            return new TestConnectionResult(response.StatusCode, response.Content, response.IsAcceptVersion);
        }
        catch (HttpRequestException we)
        {
            _logger.LogError($"Connection check - examine new suite address - fail. " +
                $"StatusCode: {we.StatusCode}, Message: {we.Message}");

            // For example, a refused connection gives status 503 and the exception message as
            // content, with IsAcceptVersion false.
            var status = we.StatusCode ?? HttpStatusCode.ServiceUnavailable;
            return new TestConnectionResult(status, we.Message, false);
        }
        catch (TaskCanceledException tc)
        {
            _logger.LogError($"Connection check - examine new suite address - fail. Message: {tc.Message}");
            return new TestConnectionResult(HttpStatusCode.ServiceUnavailable, tc.Message, false);
        }
        catch (Exception ex)
        {
            _logger.LogException($"Connection check - examine new suite address - fail.", ex);
            return new TestConnectionResult(HttpStatusCode.ServiceUnavailable, ex.Message, false);
        }
    }
}
