using System.Net;
using System.Net.Http;
using Flash.Connectors.SuiteConnector.Abstractions.Dtos;
using Flash.Connectors.SuiteConnector.Abstractions.Dtos.Exceptions;
using Newtonsoft.Json;

namespace Flash.Connectors.SuiteConnector.Core.Client;

/// <summary>
/// Turns a refused Suite request into the exception the API services catch: a <see cref="SuiteHttpRequestException"/>
/// with the status code and the Suite's error body. 401 is let through, the common client retries it with a new token.
/// </summary>
internal class SuiteErrorResponseHandler : DelegatingHandler
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var response = await base.SendAsync(request, cancellationToken);
        if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.Unauthorized)
        {
            return response;
        }

        var body = await response.Content.ReadAsStringAsync(cancellationToken);
        SuiteErrorBody? errorBody = null;
        try
        {
            errorBody = JsonConvert.DeserializeObject<SuiteErrorBody>(body);
        }
        catch (JsonException)
        {
        }

        var message = $"Suite answered {(int)response.StatusCode} {response.ReasonPhrase}";
        response.Dispose();
        throw new SuiteHttpRequestException(errorBody?.Message ?? message,
            new HttpRequestException(message, null, response.StatusCode), errorBody ?? new SuiteErrorBody { Message = body });
    }
}
