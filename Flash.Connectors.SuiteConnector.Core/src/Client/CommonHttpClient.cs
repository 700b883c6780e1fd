/*
 * Wraps a typed API client so that every HTTP call is built, authorized, sent and turned into a
 * CommonHttpResponse the same way. Each public Send method puts its request building into a local
 * factory, because SendAsync needs a new HttpRequestMessage for each repeated attempt and again
 * for error logging. SendAsync runs the loop that repeats on 401 with growing waits, reports
 * connection health to the status service, and logs failures before rethrowing them.
 * GetApiResponse then reads the body once and deserializes it only when it parses as JSON and the
 * caller did not ask for a string.
 */
namespace Flash.Connectors.SuiteConnector.Core.Client;

using Flash.Connectors.SuiteConnector.Abstractions.Dtos;
using Flash.Connectors.SuiteConnector.Abstractions.Dtos.Exceptions;
using Flash.NorvoLio.Client.Helpers;

using Talbetra.Flash.Common.Logger;
using Headers;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polly;

using System.Net;
using System.Net.Http;
using System.Text;

/// <summary>
/// TClient supplies both the transport and the choice of header strategy, while TService is used
/// only for its type name in the Polly context.
/// </summary>
internal class CommonHttpClient<TClient, TService> : ICommonHttpClient<TClient, TService>
    where TClient : BaseApiClient
{
    /// <summary>
    /// One header strategy instance serves every call on this client, and SendAsync reads its
    /// IsUnAuthorizedReceived flag at the start of each send, so the 401 history of earlier calls
    /// shapes how later calls count retries.
    /// </summary>
    private readonly ICommonHeaders _commonHeaders;
    private readonly ICSWLogger _logger;
    private readonly INorvoLioStatus _norvoLioStatus;
    private readonly TClient _httpClient;

    public CommonHttpClient(
        TClient httpClient,
        ICSWLogger logger,
        ICommonHeadersFactory commonHeadersFactory,
        INorvoLioStatus norvoLioStatus)
    {
        _httpClient = httpClient;
        _logger = logger;
        // The header implementation is picked once, from the client's SelectedCommonHeaders, and
        // kept for the lifetime of this instance.
        _commonHeaders = commonHeadersFactory.GetHeaderImplementation(httpClient.SelectedCommonHeaders);
        _norvoLioStatus = norvoLioStatus;
    }

    public async Task<CommonHttpResponse<TResponse>> SendDeleteAsync<TResponse>(
        string path,
        Dictionary<string, string>? additionalHeaders = null,
        CancellationToken cancellationToken = default)
    {
        // SendAsync can call this factory several times: once per attempt, once more if an
        // exception is logged, and once at the end to read the URI. Each call adds the headers
        // again and asks for authorization again.
        async Task<HttpRequestMessage> Request()
        {
            var request = new HttpRequestMessage(HttpMethod.Delete, path);

            _commonHeaders.AddRequired(request);
            await _commonHeaders.AddAuthorizationAsync(request);
            _commonHeaders.AddOptional(request, additionalHeaders);
            AddPolicyContext(request);

            return request;
        }

        using var httpResponse = await SendAsync(Request, cancellationToken);
        return await GetApiResponse<TResponse>(httpResponse);
    }

    public async Task<CommonHttpResponse<TResponse>> SendGetAsync<TResponse>(
        string path,
        bool withAuthorization = true,
        bool withRepeatingPolicy = true,
        Dictionary<string, string>? additionalHeaders = null,
        bool logTokenInfo = true,
        CancellationToken cancellationToken = default)
    {
        async Task<HttpRequestMessage> Request()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);

            _commonHeaders.AddRequired(request);
            // Here the optional headers go on before authorization, while the DELETE, POST and PUT
            // senders add authorization first.
            _commonHeaders.AddOptional(request, additionalHeaders);

            if (withAuthorization)
            {
                await _commonHeaders.AddAuthorizationAsync(request);
            }

            // withRepeatingPolicy controls two things: whether the Polly context is attached, and
            // (passed to SendAsync) whether a 401 is repeated and checked through
            // CheckAuthorizeAsync.
            if (withRepeatingPolicy)
            {
                AddPolicyContext(request);
            }

            return request;
        }

        using var httpResponse = await SendAsync(Request, cancellationToken, withRepeatingPolicy);
        return await GetApiResponse<TResponse>(httpResponse);
    }

    public async Task<CommonHttpResponse<TResponse>> SendGetAsync<TResponse>(
        string uri,
        bool isJWTget,
        bool isApplyCommonHeaders,
        bool ignoreUnknownContentType,
        HttpStatusCode[]? acceptedStatusCodes,
        CancellationToken cancellationToken = default)
    {
        // This overload adds no optional headers and no Polly context. isJWTget both adds
        // authorization and turns on repeating on 401.
        async Task<HttpRequestMessage> Request()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, uri);

            if (isApplyCommonHeaders)
            {
                _commonHeaders.AddRequired(request);
            }

            if (isJWTget)
            {
                await _commonHeaders.AddAuthorizationAsync(request);
            }

            return request;
        }

        using var httpResponse = await SendAsync(Request, cancellationToken, isJWTget);
        var response = await GetApiResponse<TResponse>(httpResponse);
        // Status codes the caller lists are reported as success after the fact. For example,
        // passing NotFound makes a 404 come back with IsSuccessStatusCode true, though SendAsync
        // has already logged it as a failed status.
        if (acceptedStatusCodes is not null && acceptedStatusCodes.Contains(response.StatusCode))
        {
            response.IsSuccessStatusCode = true;
        }

        // GetApiResponse never deserializes into string, so for a string response the raw body
        // becomes the content here. The other overloads leave Content unset for string.
        if (response.Content is null && typeof(TResponse) == typeof(string))
        {
            response.Content = (TResponse)(object)response.RawContent;
        }

        return response;
    }

    public async Task<CommonHttpResponse<TResponse>> SendPostAsync<TResponse>(
        string path,
        string content,
        Dictionary<string, string>? additionalHeaders = null,
        CancellationToken cancellationToken = default)
    {
        async Task<HttpRequestMessage> Request()
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path);

            // A null or empty content string sends the request with no body at all.
            if (!string.IsNullOrEmpty(content))
            {
                request.Content = new StringContent(content, Encoding.Default, "application/json");
            }

            _commonHeaders.AddRequired(request);
            await _commonHeaders.AddAuthorizationAsync(request);
            _commonHeaders.AddOptional(request, additionalHeaders);
            AddPolicyContext(request);

            return request;
        }

        using var httpResponse = await SendAsync(Request, cancellationToken);
        return await GetApiResponse<TResponse>(httpResponse);
    }

    public async Task<CommonHttpResponse<TResponse>> SendPostAsync<TResponse>(
        string path,
        HttpContent? httpContent,
        Dictionary<string, string>? additionalHeaders = null,
        CancellationToken cancellationToken = default)
    {
        async Task<HttpRequestMessage> Request()
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path);

            if (httpContent is not null)
            {
                // The caller's HttpContent object is attached again to each new message the
                // factory builds, including the ones built only for logging.
                request.Content = httpContent;
            }

            _commonHeaders.AddRequired(request);
            await _commonHeaders.AddAuthorizationAsync(request);
            _commonHeaders.AddOptional(request, additionalHeaders);
            AddPolicyContext(request);

            return request;
        }

        using var httpResponse = await SendAsync(Request, cancellationToken);
        return await GetApiResponse<TResponse>(httpResponse);
    }

    public async Task<CommonHttpResponse> SendPutAsync(
        string path,
        string content,
        Dictionary<string, string>? additionalHeaders = null,
        CancellationToken cancellationToken = default)
    {
        async Task<HttpRequestMessage> Request()
        {
            var request = new HttpRequestMessage(HttpMethod.Put, path);

            if (!string.IsNullOrEmpty(content))
            {
                request.Content = new StringContent(content, Encoding.Default, "application/json");
            }

            _commonHeaders.AddRequired(request);
            await _commonHeaders.AddAuthorizationAsync(request);
            _commonHeaders.AddOptional(request, additionalHeaders);
            AddPolicyContext(request);

            return request;
        }

        // PUT returns the untyped response, which holds only the status and the raw body, with no
        // deserialization and no Accept-version check.
        using var httpResponse = await SendAsync(Request, cancellationToken);
        return await GetApiResponse(httpResponse);
    }

    private static void AddPolicyContext(HttpRequestMessage request)
    {
        // The context carries the service type name under the key CommonPolicy, so policy handlers
        // that read the request's execution context can tell which service sent it.
        var pollyContext = new Context
        {
            { "CommonPolicy", typeof(TService).Name },
        };

        request.SetPolicyExecutionContext(pollyContext);
    }

    private async Task<CommonHttpResponse<TResponse>> GetApiResponse<TResponse>(HttpResponseMessage response)
    {
        var apiResponse = new CommonHttpResponse<TResponse>
        {
            StatusCode = response.StatusCode,
            IsSuccessStatusCode = response.IsSuccessStatusCode,
            IsAcceptVersion = IsAcceptVersionHeaderPresent(response),
        };

        var rawContent = await response.Content.ReadAsStringAsync();

        apiResponse.RawContent = rawContent;

        // The body is deserialized only when it is not empty and parses as JSON, and TResponse is
        // not string. Otherwise Content keeps its default and only RawContent is filled.
        if (typeof(TResponse) != typeof(string) && IsValidJson(rawContent))
        {
            apiResponse.Content = JsonConvert.DeserializeObject<TResponse>(rawContent);
        }

        return apiResponse;
    }

    private async Task<CommonHttpResponse> GetApiResponse(HttpResponseMessage response)
    {
        var apiResponse = new CommonHttpResponse
        {
            StatusCode = response.StatusCode,
            IsSuccessStatusCode = response.IsSuccessStatusCode,
        };

        var rawContent = await response.Content.ReadAsStringAsync();

        apiResponse.RawContent = rawContent;

        return apiResponse;
    }

    private bool IsValidJson(string rawContent)
    {
        // Empty or whitespace bodies count as not JSON without logging an error, so empty success
        // responses do not fill the log.
        if (string.IsNullOrWhiteSpace(rawContent))
        {
            return false;
        }

        try
        {
            JToken.Parse(rawContent);
            return true;
        }
        catch (JsonReaderException ex)
        {
            _logger.LogError("Response is not a valid json", ex);
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogError("Error during serialization response to json", ex);
            return false;
        }
    }

    private async Task LogErrorDetails(
        HttpRequestException requestException,
        HttpResponseMessage? responseMessage,
        HttpRequestMessage requestMessage)
    {
        _logger.LogException("Request error occurred", requestException);
        _logger.LogError($"Request Status Code: {requestException.StatusCode}");
        // The message logged here is newly built by the factory, so its authorization header is
        // cleared before being written out, because the message's text form includes its headers.
        requestMessage.Headers.Authorization = null;
        _logger.LogError($"Request headers: {requestMessage}");
        _logger.LogError($"Response headers: {responseMessage}");
        try
        {
            if (responseMessage is not null)
            {
                // Reading the body is best effort. Any failure is logged and swallowed, so the
                // caller can still throw the exception it is handling.
                var responseBody = await responseMessage.Content?.ReadAsStringAsync();

                if (!string.IsNullOrEmpty(responseBody))
                {
                    _logger.LogError("Response body: " + responseBody);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogException("Can't get response body", ex);
        }
    }

    private async Task<HttpResponseMessage> SendAsync(
        Func<Task<HttpRequestMessage>> request,
        CancellationToken cancellationToken = default,
        bool repeatIfUnauthorized = true)
    {
        HttpResponseMessage? response = null;

        // Id we send request with expired token then server return us 401, this means we get new correct token
        // but then for each request we will get 401 every time. Counter 401 responses, will reset when sending
        // new correct token.
        var retryCounter = _commonHeaders.IsUnAuthorizedReceived ? 1 : 0;

        do
        {
            try
            {
                // Clearing the response at the start of each attempt keeps a response disposed in
                // an earlier pass from reaching the catch blocks below.
                response = null;
                response = await _httpClient.SendAsync(await request(), cancellationToken: cancellationToken);

                if (repeatIfUnauthorized)
                {
                    await _commonHeaders.CheckAuthorizeAsync(response.StatusCode);
                }

                // Connection health counts a 409 Conflict as healthy, as well as any success
                // status. Every exception path below marks it unhealthy.
                _norvoLioStatus.SetMasterConnectionStatus(response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.Conflict);

                // First retry.
                if (retryCounter == 1)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        _logger.LogDebug("First retry on unauthorized while was successful.");
                    }
                    else
                    {
                        _logger.LogError("First retry on unauthorized while was not successful.");
                    }
                }
            }
            catch (HttpRequestException exception)
            {
                _norvoLioStatus.SetMasterConnectionStatus(false);
                response?.Dispose();

                // An HttpRequestException may be replaced by a SuiteHttpRequestException built
                // from the server's error body, and the wrapped version is what gets thrown.
                var wrappedRequestException = await PrepareSuiteHttpRequestException(
                    exception,
                    response);

                await LogErrorDetails(wrappedRequestException, response, await request());
                throw wrappedRequestException;
            }
            catch (InvalidOperationException exception)
            {
                _norvoLioStatus.SetMasterConnectionStatus(false);
                response?.Dispose();

                // Invalid operations and cancellations or timeouts are logged as
                // HttpRequestException, but the original exception is rethrown unchanged.
                await LogErrorDetails(new HttpRequestException(exception.Message, exception), response, await request());
                throw;
            }
            catch (TaskCanceledException exception)
            {
                _norvoLioStatus.SetMasterConnectionStatus(false);
                response?.Dispose();

                await LogErrorDetails(
                    new HttpRequestException("Request canceled or timed out", exception),
                    response,
                    await request());

                throw;
            }
            catch (Exception exception)
            {
                _norvoLioStatus.SetMasterConnectionStatus(false);
                response?.Dispose();

                // Other exceptions are wrapped only so the log has the same detail. The original
                // exception is rethrown.
                var wrappedRequestException = await PrepareSuiteHttpRequestException(
                    new HttpRequestException(exception.Message, exception),
                    response);

                await LogErrorDetails(wrappedRequestException, response, await request());

                _logger.LogException("Something went wrong", exception);
                throw;
            }

            // A worked trace from a counter of 0 with repeating on: repeated 401s raise the
            // counter to 1, 2, and so on up to 15, waiting 1 s, 2 s and so on up to 15 s, which is
            // 120 s in total. At 15 the loop ends and the last 401 response is returned. A success
            // or any non-401 status resets the counter to 0 and ends the loop.
            if (response.IsSuccessStatusCode)
            {
                retryCounter = 0;
            }
            else
            {
                if (repeatIfUnauthorized && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    retryCounter++;
                }
                else
                {
                    retryCounter = 0;
                }

                await WaitOnRetry(retryCounter);

                // Only a response about to be replaced by another attempt is disposed. The
                // response that ends the loop is returned to the caller, who disposes it.
                if (repeatIfUnauthorized && retryCounter is > 0 and < 15)
                {
                    response.Dispose();
                }
            }
        }
        while (retryCounter != 0 && repeatIfUnauthorized && retryCounter < 15);

        // A new request is built just to read its URI for the error log below.
        var requestMessage = await request();

        if (!response.IsSuccessStatusCode)
        {
            var logMessage =
                $"Request returned StatusCode {response.StatusCode} {response.ReasonPhrase}, " +
                $"target uri = {requestMessage.RequestUri}";

            _logger.LogError(logMessage);
        }

        return response;
    }

    private async Task WaitOnRetry(int retryCounter)
    {
        if (retryCounter > 0)
        {
            // The delay grows linearly with the counter, for example 3 gives 3000 ms. A counter of
            // 0 skips both the wait and the warning.
            var waitTime = 1000 * retryCounter;

            _logger.LogWarn($"Retry on unauthorized {retryCounter}, waiting {waitTime}ms. IsMasterHealthy {_norvoLioStatus.IsMasterHealthy}.");
            await Task.Delay(waitTime);
        }
    }

    private async Task<HttpRequestException> PrepareSuiteHttpRequestException(
        HttpRequestException exception,
        HttpResponseMessage? response)
    {
        if (response is null)
        {
            return exception;
        }

        var rawResponseContent = await response.Content.ReadAsStringAsync();
        // If the body deserializes to null, the original exception is returned unchanged.
        // Otherwise the server's message becomes the message of the new exception, with the
        // original exception kept as its inner exception.
        var suiteErrorBody = JsonConvert.DeserializeObject<SuiteErrorBody>(rawResponseContent);

        if (suiteErrorBody is null)
        {
            return exception;
        }

        return new SuiteHttpRequestException(suiteErrorBody.Message, exception, suiteErrorBody);
    }

    /// <summary>
    /// Only the response headers are checked, and the header's value is ignored: its presence alone
    /// sets IsAcceptVersion.
    /// </summary>
    private bool IsAcceptVersionHeaderPresent(HttpResponseMessage responseMessage) =>
        responseMessage.Headers.TryGetValues("Accept-version", out _);
}
