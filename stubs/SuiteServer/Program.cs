// Stands in for the outside lab data server ("Suite") that the backend's Suite connector calls:
// HTTPS on the loopback address and port of Suite:SuiteUrl (appsettings.json), endpoints under
// that URL's path, in-memory state seeded from Suite:SeedFile; the host's time by SNTP on UDP port
// Suite:TimeSynchronizationPort. Start:
//   dotnet run --project stubs/SuiteServer
// Settings can be overridden by --Suite:Key=value or the Suite__Key environment variables.
using System.Net;
using SuiteServer;

var builder = WebApplication.CreateBuilder(args);
var settings = builder.Configuration.GetSection("Suite");
var suiteUrl = new Uri(settings["SuiteUrl"] ?? "https://127.0.0.1:5443/instrument/v1/");
var acceptVersion = settings["AcceptVersion"] ?? "1.0";

using var loggerFactory = LoggerFactory.Create(logging => logging.AddConsole());
var certificate = SuiteCertificate.LoadOrCreate(
    Path.Combine(builder.Environment.ContentRootPath, settings["CertificateFile"] ?? "cert/suite.pfx"),
    settings["CertificatePassword"],
    loggerFactory.CreateLogger("SuiteServer"));

var address = IPAddress.TryParse(suiteUrl.Host, out var ip) ? ip : IPAddress.Loopback;
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(address, suiteUrl.Port, listen => listen.UseHttps(certificate)));
builder.Services.AddHostedService(sp => new SntpResponder(
    new IPEndPoint(address, int.Parse(settings["TimeSynchronizationPort"] ?? "8080")), sp.GetRequiredService<ILogger<SntpResponder>>()));

var seedFile = settings["SeedFile"];
builder.Services.AddSingleton(new SuiteState(
    string.IsNullOrEmpty(seedFile) ? null : Path.Combine(builder.Environment.ContentRootPath, seedFile)));

var app = builder.Build();
app.Use(async (ctx, next) =>
{
    await next();
    app.Logger.LogInformation("{Method} {Path}{Query} -> {Status}",
        ctx.Request.Method, ctx.Request.Path, ctx.Request.QueryString, ctx.Response.StatusCode);
});
SuiteEndpoints.Map(app, suiteUrl.AbsolutePath.TrimEnd('/'), acceptVersion);
app.Run();
