using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Options;
using Talbetra.Flash.Common.Logger;

namespace Flash.UIService.Configuration;

/// <summary>
/// Lets the JWT bearer handler reach NorvoLio (the token authority) over HTTPS: NorvoLio's server certificate
/// is issued by NorvoLio's own CA, which NorvoLio serves over plain HTTP at api/v1/certificate/ca. A server
/// certificate is accepted when the system trusts it, or when it chains to that CA.
/// </summary>
public sealed class JwtBearerOptionsPostConfiguration : IPostConfigureOptions<JwtBearerOptions>
{
    private const string CA_ENDPOINT_URI_FORMAT = "http://{0}:{1}/api/v1/certificate/ca";

    private readonly ICacheService _cacheService;
    private readonly ICSWLogger _logger;

    public JwtBearerOptionsPostConfiguration(ICacheService cacheService, ICSWLogger logger)
    {
        _cacheService = cacheService;
        _logger = logger;
    }

    public void PostConfigure(string name, JwtBearerOptions options)
    {
        var settings = _cacheService.GetNorvoLioSettingsConfigJson();
        var caUri = string.Format(CA_ENDPOINT_URI_FORMAT, settings.Host, settings.HttpPortNumber);
        X509Certificate2 ca = null;

        options.BackchannelHttpHandler = new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (_, certificate, _, errors) =>
            {
                if (errors == SslPolicyErrors.None)
                    return true;
                if (certificate == null || (errors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
                    return false;

                ca ??= DownloadCa(caUri);
                return ca != null && ChainsTo(certificate, ca);
            }
        };
    }

    private X509Certificate2 DownloadCa(string uri)
    {
        try
        {
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            var data = client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
            return X509CertificateLoader.LoadCertificate(data);
        }
        catch (Exception ex)
        {
            _logger.LogException($"Unable to download the NorvoLio CA certificate from {uri}.", ex);
            return null;
        }
    }

    private static bool ChainsTo(X509Certificate2 certificate, X509Certificate2 ca)
    {
        using var chain = new X509Chain();
        chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
        chain.ChainPolicy.CustomTrustStore.Add(ca);
        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
        return chain.Build(certificate);
    }
}
