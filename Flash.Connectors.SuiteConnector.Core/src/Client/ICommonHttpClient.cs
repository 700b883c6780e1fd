using System.Net;
using System.Net.Http;

namespace Flash.Connectors.SuiteConnector.Core.Client;

/// <summary>
/// Sends Suite requests through the named client <typeparamref name="TClient"/>, with the common headers,
/// the bearer token and the retry policy of <typeparamref name="TService"/>.
/// </summary>
internal interface ICommonHttpClient<TClient, TService>
    where TClient : BaseApiClient
{
    Task<CommonHttpResponse<TResponse>> SendDeleteAsync<TResponse>(string path, Dictionary<string, string>? additionalHeaders = null, CancellationToken cancellationToken = default);

    Task<CommonHttpResponse<TResponse>> SendGetAsync<TResponse>(string path, bool withAuthorization = true, bool withRepeatingPolicy = true,
        Dictionary<string, string>? additionalHeaders = null, bool logTokenInfo = true, CancellationToken cancellationToken = default);

    /// <summary>
    /// GET of an absolute address, with the token only when <paramref name="isJWTget"/> and the common headers only
    /// when <paramref name="isApplyCommonHeaders"/>; the listed status codes count as success.
    /// </summary>
    Task<CommonHttpResponse<TResponse>> SendGetAsync<TResponse>(string uri, bool isJWTget, bool isApplyCommonHeaders, bool ignoreUnknownContentType,
        HttpStatusCode[]? acceptedStatusCodes, CancellationToken cancellationToken = default);

    Task<CommonHttpResponse<TResponse>> SendPostAsync<TResponse>(string path, string content, Dictionary<string, string>? additionalHeaders = null, CancellationToken cancellationToken = default);

    Task<CommonHttpResponse<TResponse>> SendPostAsync<TResponse>(string path, HttpContent? httpContent, Dictionary<string, string>? additionalHeaders = null, CancellationToken cancellationToken = default);

    Task<CommonHttpResponse> SendPutAsync(string path, string content, Dictionary<string, string>? additionalHeaders = null, CancellationToken cancellationToken = default);
}
