/*
 * Suite HTTP client bound to the "suite" name, which subclasses cannot override, and to the suite
 * header set.
 */
using System.Net.Http;

namespace Flash.Connectors.SuiteConnector.Core.Client;

internal class SuiteApiClient : BaseApiClient
{
    public SuiteApiClient(IHttpClientFactory httpClientFactory) : base(httpClientFactory)
    {
    }

    public override string SelectedCommonHeaders => "SuiteCommonHeaders";

    protected sealed override string ClientName => "suite";
}
