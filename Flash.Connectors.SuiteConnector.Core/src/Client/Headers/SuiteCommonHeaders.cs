/*
 * Supplies the suite's request headers: a bearer token, extra headers from the caller, and the
 * instrument id plus Accept-version. Settings are read from the cache on each access, so changes
 * there apply to the next request.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Configuration;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Connectors.SuiteConnector.Core.Client.Headers;

internal class SuiteCommonHeaders : ICommonHeaders
{
    private readonly ICacheService _cacheService;
    private readonly ITokenStore _tokenStore;

    public SuiteCommonHeaders(ICacheService cacheService, ITokenStore tokenStore)
    {
        _cacheService = cacheService;
        _tokenStore = tokenStore;
    }

    /// <summary>
    /// This matches the SelectedCommonHeaders string of both suite clients, and the factory looks
    /// header sets up by this name.
    /// </summary>
    public string HeaderSetName => "SuiteCommonHeaders";
    private InstrumentSettingsJson InstrumentConfig => _cacheService.GetInstrumentSettingsJson();
    private SoftwareSuiteSettings SoftwareSuiteSettings => _cacheService.GetApplicationSettingsConfigJson().SoftwareSuite;

    public async Task AddAuthorizationAsync(HttpRequestMessage requestMessage)
    {
        var accessToken = await GetAccessTokenAsync();
        // With no token, the request goes out without an Authorization header instead of failing
        // here.
        if (!string.IsNullOrEmpty(accessToken))
        {
            requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }
    }

    public void AddOptional(HttpRequestMessage requestMessage, Dictionary<string, string>? additionalHeaders = null)
    {
        if (additionalHeaders is not null)
        {
            foreach (var (key, value) in additionalHeaders)
            {
                // Headers.Add checks header names and throws on content headers such as
                // Content-Type, which belong on the content instead.
                requestMessage.Headers.Add(key, value);
            }
        }
    }

    public void AddRequired(HttpRequestMessage requestMessage)
    {
        // The serial number is lowercased with the current culture, so "ABC123" goes out as
        // "abc123".
        var instrumentId = InstrumentConfig.GetSerialNumber().ToLower(System.Globalization.CultureInfo.CurrentCulture);
        requestMessage.Headers.Add("instrumentid", instrumentId);
        requestMessage.Headers.Add("Accept-version", SoftwareSuiteSettings.AcceptVersion);
    }

    private async Task<string> GetAccessTokenAsync() => await _tokenStore.GetAccessTokenAsync(isJWTget: true);

    public bool IsUnAuthorizedReceived { get; private set; }

    // A refused token is dropped, so the next request asks NorvoLio for a new one.
    public Task CheckAuthorizeAsync(System.Net.HttpStatusCode statusCode)
    {
        // The flag is reset on every call, so it reflects only the latest status.
        IsUnAuthorizedReceived = statusCode == System.Net.HttpStatusCode.Unauthorized;
        if (IsUnAuthorizedReceived)
        {
            _tokenStore.RemoveTokenFromCache(Flash.Configuration.Constants.NorvoLio.Scopes.APPLICATION);
        }

        return Task.CompletedTask;
    }

}
