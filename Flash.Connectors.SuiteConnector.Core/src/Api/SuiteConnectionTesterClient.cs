/*
 * Probes a suite address with a GET to its test-connection path, using a new HttpClient on each
 * call. It returns the status, the body and whether the reply carried an Accept-version header.
 * Cached suite settings and stored connection settings are read once in the constructor. Whether
 * the probed URL matches the stored one decides whether the certificate callback adds its date
 * check. Exceptions from the send are not caught here.
 */
using Talbetra.Flash.Common.Logger;
using Flash.Common.Services.Security.Abstractions;
using Flash.Common.Services.Security.Abstractions.Exceptions;
using Flash.Connectors.SuiteConnector.Abstractions.Api;
using Flash.Configuration;
using Flash.DataModel.Suite;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;


namespace Flash.Connectors.SuiteConnector.Core.Api;

internal sealed class SuiteConnectionTesterClient : ISuiteConnectionTesterClient
{
    private const string TEST_URL = "test-connection";
    private readonly ICSWLogger _logger;
    private readonly SoftwareSuiteSettings _softwareSuiteSettings;
    private readonly SuiteConnectionSettings _suiteConnectionSettings;

    public SuiteConnectionTesterClient(ICacheService cacheService, ICSWLogger logger)
    {
        _logger = logger;
        _softwareSuiteSettings = cacheService.GetApplicationSettingsConfigJson().SoftwareSuite;
        // This is captured once, so this instance does not see later changes to the cached
        // connection settings.
        _suiteConnectionSettings = cacheService.GetConfigCacheItem<SuiteConnectionSettings>(ConfigCacheKey.SuiteSettings);
    }

    public async Task<TestConnectionResult> TestConnectionAsync(SuiteConnectionSettings config, bool testUrl)
    {
        var isSuiteAlreadyConnected = config.Url == _suiteConnectionSettings.Url;
        using var httpClient = GetHttpClient(isSuiteAlreadyConnected, testUrl);

        // On timeout SendAsync throws TaskCanceledException, and this method lets it through to
        // the caller.
        httpClient.Timeout = TimeSpan.FromSeconds(2);
        var uri = new Uri($"{config.Url.TrimEnd('/')}/{TEST_URL}");

        // https://learn.microsoft.com/pl-pl/aspnet/core/fundamentals/http-requests?view=aspnetcore-6.0
        using var message = new HttpRequestMessage(HttpMethod.Get, uri);
        message.Headers.Add("Accept-version", _softwareSuiteSettings.AcceptVersion);
        // The body is read whatever the status, so an error reply still returns its text.
        using var response = await httpClient.SendAsync(message);
        var body = await response.Content.ReadAsStringAsync();

        return new TestConnectionResult(response.StatusCode, body, IsAcceptVersionHeaderPresent(response));
    }

    private HttpClient GetHttpClient(bool isSuiteAlreadyConnected, bool testUrl)
    {
        // A new handler starts with an empty pool, so every probe makes a new TLS handshake and
        // runs the callback below.
        var handler = new SocketsHttpHandler()
        {
            PooledConnectionLifetime = TimeSpan.FromSeconds(10),
            PooledConnectionIdleTimeout = TimeSpan.FromSeconds(10),
            SslOptions = new System.Net.Security.SslClientAuthenticationOptions()
            {
               // A new connection is checked by the platform's validation alone. A connected suite or a tested url also has its certificate's dates checked
               RemoteCertificateValidationCallback = (_, certificate, chain, sslPolicyErrors) =>
               {
                   if (isSuiteAlreadyConnected || testUrl)
                   {
                       if (certificate == null)
                       {
                           _logger.LogWarn($"Suite certificate is missing.");
                           return false;
                       }
                       if (chain == null)
                       {
                           _logger.LogWarn($"Suite certificate chain is missing.");
                           return false;
                       }
                       var cert = new X509Certificate2(certificate);
                       // X509Certificate2 dates are in local time, matching DateTime.Now. A
                       // certificate outside its date range throws instead of returning false,
                       // with both dates in the message.
                       if (cert.NotBefore > DateTime.Now || cert.NotAfter < DateTime.Now)
                       {
                           var msg = $"Suite certificate is out of an acceptable time range. " +
                               $"Not before: {cert.NotBefore}, NotAfter: {cert.NotAfter}";

                           _logger.LogWarn(msg);
                           throw new CertificateDateException(msg);
                       }

                       // Both branches end in the same validator call, so the extra checks can
                       // only add ways to fail.
                       return CertificateValidator.Validate(certificate, sslPolicyErrors);
                   }
                   return CertificateValidator.Validate(certificate, sslPolicyErrors);
               }
            }
        };

        return new HttpClient(handler);
    }

    /// <summary>
    /// Only the header's presence counts; its value is not compared.
    /// </summary>
    private bool IsAcceptVersionHeaderPresent(HttpResponseMessage responseMessage)
        => responseMessage.Headers.TryGetValues("Accept-version", out var _);
}
