using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Flash.Common.ServiceResponse;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Flash.UIService.Tests.App;

/// <summary>
/// The backend started by Program.cs as its own process, with NorvoLio and the Suite stand-in running: start-up,
/// log-in, its own routes, a second start and Ctrl-C.
/// </summary>
[Collection("Backend")]
public class BackendProgramTests(BackendFixture backend)
{
    private async Task<JObject> Json(HttpResponseMessage response) => JObject.Parse(await response.Content.ReadAsStringAsync());

    private async Task<JObject> Login(string password = BackendFixture.Password) => await Json(await backend.Http.PostAsJsonAsync(
        "api/access-token/user", new { UserName = BackendFixture.UserName, Password = password }));

    private HttpRequestMessage Request(HttpMethod method, string path, string token, object body = null) => new(method, path)
    {
        Headers = { Authorization = new AuthenticationHeaderValue("Bearer", token) },
        Content = body == null ? null : JsonContent.Create(body)
    };

    [Fact]
    public async Task StartMigratesTheDatabaseInitializesEveryModuleAndListens()
    {
        Assert.True(File.Exists(Path.Combine(backend.AppFolder, "Database/Flash.db")));
        foreach (var module in new[] { "Drawer0", "Drawer1", "Hand", "Imager", "PrimerRoller", "Thermocycler0", "Thermocycler1" })
        {
            Assert.Contains(backend.Output, l => l.Contains("End initializing ... " + module));
        }

        var info = await Json(await backend.Http.GetAsync("api/info"));
        Assert.Equal("1.0.0.0", (string)info["payload"]!["ControlSoftware"]);
    }

    [Fact]
    public void SecondStartAsksAndClosesWhenTheAnswerIsNo()
    {
        var output = new ConcurrentQueue<string>();
        using var second = backend.Start(output);
        try
        {
            second.StandardInput.WriteLine("n");
            Assert.True(second.WaitForExit(30000), string.Join('\n', output));
            Assert.Contains(output, l => l.Contains("more than one instance"));
            Assert.Contains(output, l => l.Contains("The current CSW instance will now close."));
            Assert.False(backend.Backend.HasExited);
        }
        finally
        {
            second.Kill(true);
        }
    }

    [Fact]
    public void SecondStartClosesWhenItsInputEnds()
    {
        var output = new ConcurrentQueue<string>();
        using var second = backend.Start(output);
        try
        {
            second.StandardInput.Close();
            Assert.True(second.WaitForExit(30000), "still running");
            Assert.Contains(output, l => l.Contains("The current CSW instance will now close."));
        }
        finally
        {
            second.Kill(true);
        }
    }

    [Fact]
    public async Task UserLogsInRefreshesAndLogsOutThroughNorvoLio()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await backend.Http.GetAsync("api/version")).StatusCode);
        Assert.Equal("invalid_grant", (string)(await Login("wrong"))["error"]);

        var token = await Login();
        var refreshed = await Json(await backend.Http.GetAsync("api/access-token/refresh?refreshToken=" + token["refresh_token"]));
        var access = (string)refreshed["access_token"];
        var version = await backend.Http.SendAsync(Request(HttpMethod.Get, "api/version", access));
        Assert.Equal("1.0.0.0", (string)(await Json(version))["payload"]);
        var logout = await backend.Http.SendAsync(Request(HttpMethod.Post, "api/access-token/logout", access, new { OnUserDemand = true }));
        Assert.Equal(HttpStatusCode.OK, logout.StatusCode);
    }

    [Fact]
    public async Task UserWithoutTheLoginRoleGetsAnError()
    {
        var login = await backend.Http.PostAsJsonAsync("api/access-token/user", new { UserName = "TestUser", Password = "TestUser" });
        Assert.Equal(HttpStatusCode.InternalServerError, login.StatusCode);
    }

    [Fact]
    public async Task OwnRoutesAnswerAsTheCodeSays()
    {
        var token = (string)(await Login())["access_token"];
        var name = await Json(await backend.Http.SendAsync(Request(HttpMethod.Get, "api/configuration/system/name", token)));
        Assert.Equal(Dns.GetHostName(), (string)name["payload"]);
        var rename = await Json(await backend.Http.SendAsync(Request(HttpMethod.Post, "api/configuration/system/name", token,
            new { DeviceName = "not a host name!" })));
        Assert.Equal(ServiceResponseCode.SetHostNameFailed, rename["code"]!.ToObject<ServiceResponseCode>());
        var instrument = await Json(await backend.Http.GetAsync("api/configuration/system/instrument"));
        Assert.NotNull(instrument["payload"]!["type"]);
        var plates = await Json(await backend.Http.GetAsync("api/calibration-plate-type"));
        Assert.Equal("Nanoplate 26K 24-well", (string)plates["payload"]!["N01_26K24W"]);
        var disk = await backend.Http.SendAsync(Request(HttpMethod.Post, "api/disk/safe-remove", token));
        Assert.Equal(HttpStatusCode.InternalServerError, disk.StatusCode);
        Assert.Equal(ServiceResponseCode.RemovableDiskSafelyRemoveError, (await Json(disk))["Code"]!.ToObject<ServiceResponseCode>());
    }

    [Fact]
    public void CtrlCStopsTheWorkersAndShutsTheModulesDown()
    {
        backend.Stop();
        Assert.Contains(backend.Output, l => l.Contains("Shutting down finished"));
        Assert.Contains(backend.Output, l => l.Contains("CSW backend has been closed."));
        backend.StartAndWait();
    }

    [Fact]
    public async Task CertificateResetAsksNorvoLioThenRestartsTheSoftware()
    {
        var reset = await Json(await backend.Http.PostAsync("api/certificate/reset", null));
        Assert.Equal(ServiceResponseCode.OK, reset["code"]!.ToObject<ServiceResponseCode>());
        Assert.True(backend.Backend.WaitForExit(60000));
        Assert.Contains(backend.Output, l => l.Contains("Reset certificate - restart software"));
        backend.StartAndWait();
    }
}

[CollectionDefinition("Backend")]
public class BackendCollection : ICollectionFixture<BackendFixture>;
