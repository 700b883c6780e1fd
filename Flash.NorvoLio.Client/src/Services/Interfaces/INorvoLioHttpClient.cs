/*
 * Sends requests to the service and wraps each reply in NorvoLioApiResponse, so callers check
 * IsSuccessStatusCode before reading Data or Error.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Flash.NorvoLio.Client.Dtos;

namespace Flash.NorvoLio.Client.Services.Interfaces;

public interface INorvoLioHttpClient
{
    /// <summary>
    /// Untyped GET that takes a uri rather than a path; its reply carries only the status, with no
    /// body.
    /// </summary>
    Task<NorvoLioApiResponse> SendGetAsync(string uri, CancellationToken cancellationToken = default);
    /// <summary>
    /// By default it sends no bearer token and an empty query, and uses HTTPS.
    /// </summary>
    Task<NorvoLioApiResponse<TResponse>> SendGetAsync<TResponse>(string path, string accessToken = null, string query = "", bool isHttps = true, CancellationToken cancellationToken = default);
    Task<NorvoLioApiResponse<TResponse>> SendPostAsync<TRequest, TResponse>(string path, TRequest data, string accessToken = null, CancellationToken cancellationToken = default);
    Task<NorvoLioApiResponse<TResponse>> SendPostFormUrlEncodedAsync<TResponse>(string path, IDictionary<string, string> data, CancellationToken cancellationToken = default);
    Task<NorvoLioApiResponse<TResponse>> SendPutAsync<TRequest, TResponse>(string path, TRequest data, string accessToken = null, CancellationToken cancellationToken = default);
}
