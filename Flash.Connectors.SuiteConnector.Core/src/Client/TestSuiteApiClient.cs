/*
 * A separate "testSuite" named client for probing new addresses, using the same header set as the
 * connected-suite client.
 */
using System.Net.Http;

namespace Flash.Connectors.SuiteConnector.Core.Client;

internal class TestSuiteApiClient : BaseApiClient
{
    public TestSuiteApiClient(IHttpClientFactory httpClientFactory) : base(httpClientFactory)
    {
    }

    public override string SelectedCommonHeaders => "SuiteCommonHeaders";

    protected override string ClientName => "testSuite";
}
