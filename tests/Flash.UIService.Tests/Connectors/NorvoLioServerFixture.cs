using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Flash.Configuration;
using Flash.NorvoLio.Client.Helpers;
using Flash.NorvoLio.Client.Services;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.Registrations;
using Flash.Utils.Serialization.Json;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;

namespace Flash.UIService.Tests.Connectors;

/// <summary>
/// The real NorvoLio server (part 049, built beside the tests) started as a process on free loopback ports,
/// with a fresh database and certificates in a temporary folder; the backend's settings are pointed at it.
/// </summary>
public sealed class NorvoLioServerFixture : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "norvolio-conn-" + Guid.NewGuid().ToString("N"));
    private readonly Process _server;

    public NorvoLioSettings Settings { get; }
    public ICacheService Cache { get; }
    public ICSWLogger Logger { get; } = new CSWLogger(LogManager.GetLogger("NorvoLioTests"));
    public IJsonConverter Json { get; } = new JsonConverter();
    public HttpClient Http { get; }
    public string CaFile => Path.Combine(_folder, "ca.crt");

    public NorvoLioServerFixture()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        Directory.CreateDirectory(_folder);
        var ca = MakeCertificates();
        int https = FreePort(), http = FreePort();
        var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        var app = Path.Combine(root, "Ralsatra.CommonInterfaces.NorvoLio.App");
        var dll = Path.Combine(app, "bin/Debug/net10.0/Ralsatra.CommonInterfaces.NorvoLio.App.dll");
        var start = new ProcessStartInfo("dotnet", $"\"{dll}\"") { WorkingDirectory = Path.GetDirectoryName(dll)!, RedirectStandardOutput = true };
        start.Environment["ASPNETCORE_ENVIRONMENT"] = "Development";
        start.Environment["HostingSettings__HttpPort"] = http.ToString();
        start.Environment["HostingSettings__HttpsPort"] = https.ToString();
        start.Environment["HostingSettings__ServerCertificate__Path"] = Path.Combine(_folder, "server.pfx");
        start.Environment["HostingSettings__RootCACertificate__Path"] = Path.Combine(_folder, "ca.crt");
        start.Environment["ConnectionStrings__DefaultConnection"] = $"Data Source={Path.Combine(_folder, "NorvoLio.db")}";
        start.Environment["IdentityServerConfiguration__Authority"] = $"https://127.0.0.1:{https}";
        start.Environment["IdentityServerConfiguration__Issuers__0"] = $"https://127.0.0.1:{https}";
        _server = Process.Start(start)!;
        _server.OutputDataReceived += (_, _) => { };
        _server.BeginOutputReadLine();

        var services = new ServiceCollection();
        services.AddSingleton(Logger);
        services.AddCacheService();
        Cache = services.BuildServiceProvider().GetRequiredService<ICacheService>();
        Settings = Cache.GetNorvoLioSettingsConfigJson();
        Settings.HttpsPortNumber = https;
        Settings.HttpPortNumber = http;

        Http = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (_, cert, _, _) => cert!.Issuer == ca.Subject
        });
        WaitUntilUp(https);
    }

    public NorvoLioHttpClient NorvoLioHttp() => new(Http, Logger, Cache, Json);

    public TokenEndpointClient TokenClient() => new(NorvoLioHttp(), new TokenEndpointHelper(), Cache, Logger);

    public TokenStore TokenStore() => new(TokenClient(), Logger);

    private void WaitUntilUp(int port)
    {
        for (var i = 0; i < 120; i++)
        {
            try
            {
                if (Http.GetAsync($"https://127.0.0.1:{port}/.well-known/openid-configuration").Result.IsSuccessStatusCode)
                {
                    return;
                }
            }
            catch (AggregateException)
            {
            }

            Thread.Sleep(500);
        }

        throw new InvalidOperationException("NorvoLio server did not start");
    }

    private X509Certificate2 MakeCertificates()
    {
        using var caKey = RSA.Create(2048);
        var caRequest = new CertificateRequest("CN=NorvoLio Test CA", caKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        var ca = caRequest.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("localhost");
        san.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(san.Build());
        var server = request.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddMonths(6), Guid.NewGuid().ToByteArray()).CopyWithPrivateKey(key);
        File.WriteAllBytes(Path.Combine(_folder, "server.pfx"), server.Export(X509ContentType.Pfx, ""));
        File.WriteAllText(Path.Combine(_folder, "ca.crt"), ca.ExportCertificatePem());
        return ca;
    }

    internal static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        _server.Kill(true);
        _server.WaitForExit();
        Http.Dispose();
        try
        {
            Directory.Delete(_folder, true);
        }
        catch (IOException)
        {
        }
    }
}
