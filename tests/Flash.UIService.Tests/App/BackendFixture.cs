using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Flash.UIService.Tests.Connectors;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Flash.UIService.Tests.App;

/// <summary>
/// The backend as the README starts it: its build output (042's bin) copied to a temporary folder, its Config pointed at
/// the NorvoLio server and the Suite stand-in of <see cref="SuiteFixture"/> and at a free port, started by its own
/// executable with both certificates trusted.
/// </summary>
public sealed class BackendFixture : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "csw-" + Guid.NewGuid().ToString("N"));
    private readonly Dictionary<string, string> _environment = new();

    public SuiteFixture Suite { get; } = new();
    public string AppFolder { get; }
    public HttpClient Http { get; }
    public Process Backend { get; private set; }
    public ConcurrentQueue<string> Output { get; } = new();

    public BackendFixture()
    {
        var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        AppFolder = Path.Combine(_folder, "app");
        Copy(Path.Combine(root, "Flash.UIService/bin/Debug/net10.0"), AppFolder);
        var port = NorvoLioServerFixture.FreePort();
        Edit("ApplicationSettings.json", j => j["ControlSoftwareSettings"]!["WebServicePort"] = port);
        Edit("NorvoLioSettings.json", j =>
        {
            j["HttpsPortNumber"] = j["MasterUrlHttpsPortNumber"] = Suite.NorvoLio.Settings.HttpsPortNumber;
            j["HttpPortNumber"] = j["MasterUrlHttpPortNumber"] = Suite.NorvoLio.Settings.HttpPortNumber;
        });
        Edit("SuiteConnectionSettings.json", j => j["Url"] = Suite.SuiteUrl);
        var bundle = Path.Combine(_folder, "trusted.crt");
        File.WriteAllLines(bundle, new[] { "/etc/ssl/certs/ca-certificates.crt", Suite.NorvoLio.CaFile, Suite.CertificateFile }
            .Select(File.ReadAllText));
        _environment["SSL_CERT_FILE"] = bundle;
        Http = new HttpClient { BaseAddress = new Uri($"http://localhost:{port}/") };
        try
        {
            StartAndWait();
            AddUser().Wait();
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    /// <summary>The user the tests log in as: made through NorvoLio's identity set-up scope with the permissions the routes ask for,
    /// which the backend seeded as roles at its start.</summary>
    public const string UserName = "cswuser", Password = "Secret#123";

    private async Task AddUser()
    {
        var norvoLio = $"https://127.0.0.1:{Suite.NorvoLio.Settings.HttpsPortNumber}/";
        var token = JObject.Parse(await (await Suite.NorvoLio.Http.PostAsync(norvoLio + "connect/token", new FormUrlEncodedContent(
            new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials", ["client_id"] = Suite.NorvoLio.Settings.ClientId,
                ["client_secret"] = Suite.NorvoLio.Settings.ClientSecret, ["scope"] = "identity_setup"
            }))).Content.ReadAsStringAsync());
        var request = new HttpRequestMessage(HttpMethod.Post, norvoLio + "api/v1/users")
        {
            Content = JsonContent.Create(new
            {
                userName = UserName, firstName = "Csw", lastName = "User", password = Password,
                roles = new[] { "CswLogin", "ReadInstrumentInformation", "ControlSport", "ControlDiskDrive" }
            })
        };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", (string)token["access_token"]);
        Assert.Equal(HttpStatusCode.Created, (await Suite.NorvoLio.Http.SendAsync(request)).StatusCode);
    }

    /// <summary>Starts the backend and waits until it listens.</summary>
    public void StartAndWait()
    {
        Output.Clear();
        Backend = Start(Output);
        for (var i = 0; i < 240 && !Output.Any(l => l.Contains("Now listening")); i++)
        {
            Assert.False(Backend.HasExited, string.Join('\n', Output));
            Thread.Sleep(250);
        }
    }

    /// <summary>Starts the backend's executable in its folder; what it writes goes into <paramref name="output"/>.</summary>
    public Process Start(ConcurrentQueue<string> output)
    {
        var start = new ProcessStartInfo(Path.Combine(AppFolder, "Flash.UIService"))
        {
            WorkingDirectory = AppFolder, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        };
        foreach (var (name, value) in _environment)
        {
            start.Environment[name] = value;
        }

        var process = Process.Start(start)!;
        process.OutputDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) output.Enqueue(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    /// <summary>Ctrl-C: SIGINT to the backend, then waits for it to end.</summary>
    public void Stop()
    {
        Process.Start("kill", $"-INT {Backend.Id}")!.WaitForExit();
        Assert.True(Backend.WaitForExit(60000));
    }

    private void Edit(string file, Action<JObject> change)
    {
        var path = Path.Combine(AppFolder, "Config", file);
        var json = JObject.Parse(File.ReadAllText(path));
        change(json);
        File.WriteAllText(path, json.ToString());
    }

    private static void Copy(string from, string to)
    {
        foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
        {
            Directory.CreateDirectory(dir.Replace(from, to));
        }

        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)
                     .Where(f => !f.EndsWith(".var.json") && !f.Contains("/Database/") && !f.Contains("/LogFiles/")))
        {
            File.Copy(file, file.Replace(from, to));
        }
    }

    public void Dispose()
    {
        if (!Backend.HasExited)
        {
            Backend.Kill(true);
            Backend.WaitForExit();
        }

        Http.Dispose();
        Suite.Dispose();
        try
        {
            Directory.Delete(_folder, true);
        }
        catch (IOException)
        {
        }
    }
}
