using System.Net;
using System.Net.Http;

namespace Flash.Connectors.SuiteConnector.Core.Client.Headers;

/// <summary>
/// A named set of request headers; it also follows whether the server refused the last token.
/// </summary>
internal interface ICommonHeaders
{
    string HeaderSetName { get; }
    bool IsUnAuthorizedReceived { get; }
    void AddRequired(HttpRequestMessage requestMessage);
    void AddOptional(HttpRequestMessage requestMessage, Dictionary<string, string>? additionalHeaders = null);
    Task AddAuthorizationAsync(HttpRequestMessage requestMessage);
    Task CheckAuthorizeAsync(HttpStatusCode statusCode);
}
