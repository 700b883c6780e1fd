using Flash.Common.Services.LoggedUser.Abstractions;
using Flash.Configuration;
using Flash.DataModel.Suite;
using Flash.Features.Business.LabwareFiles.Abstractions;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.LowLevel.ApplicationLifecycle.Registrations;
using Microsoft.AspNetCore.Builder;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Module.Drawer;
using Flash.NorvoLio.Client.Services;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.Entities.Services.Interfaces;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.UIService.Tests.Connectors;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Talbetra.Flash.Driver.Sensor;
using Talbetra.Flash.Driver.TwoStateActuator;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Simulators;
using System.Security.Claims;

namespace Flash.UIService.Tests.Operator;

/// <summary>
/// The backend as Program.cs joins it, on the simulated instrument, started as at start-up (modules initialized,
/// their events wired, operator worker running), with a user logged in, its own database file, and the
/// Suite stand-in and NorvoLio server of <see cref="SuiteFixture"/>.
/// </summary>
internal sealed class Instrument : IDisposable
{
    private readonly string _database = Path.Combine(Path.GetTempPath(), $"flash-plates-{Guid.NewGuid():N}.db");

    public Instrument(SuiteFixture suite, Action<IServiceCollection> more = null)
    {
        Suite = suite;
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        RestoreShippedSlotsStatus();
        var services = ProgramServices.Add(new ServiceCollection());
        services.AddSingleton<INorvoLioHttpClient>(sp => new NorvoLioHttpClient(suite.NorvoLio.Http, suite.NorvoLio.Logger,
            sp.GetRequiredService<ICacheService>(), suite.NorvoLio.Json));
        services.AddHttpClient("suite").ConfigurePrimaryHttpMessageHandler(() =>
            new HttpClientHandler { ServerCertificateCustomValidationCallback = (_, _, _, _) => true });
        more?.Invoke(services);
        Services = services.BuildServiceProvider();

        var cache = Get<ICacheService>();
        var norvoLio = cache.GetNorvoLioSettingsConfigJson();
        norvoLio.HttpsPortNumber = suite.NorvoLio.Settings.HttpsPortNumber;
        norvoLio.HttpPortNumber = suite.NorvoLio.Settings.HttpPortNumber;
        cache.GetConfigCacheItem<SuiteConnectionSettings>(ConfigCacheKey.SuiteConnectionSettings).Url = suite.SuiteUrl;
        cache.GetApplicationSettingsConfigJson().SoftwareSuite.Simulation = false;
        cache.GetApplicationSettingsConfigJson().SQLiteSettings.ConnectionString = $"Data Source={_database}";
        using (var scope = Services.CreateScope())
        {
            scope.ServiceProvider.GetRequiredService<IDatabaseMigrator>().MigrateAsync().GetAwaiter().GetResult();
        }

        var user = Get<ILoggedUserService>();
        user.SetUser(new ClaimsIdentity(new[] { new Claim("name", "operator"), new Claim("sub", "operator-id") }, "test"));
        user.SetUserAsLoggedIn();
        // an empty instrument: the shipped simulation puts plates in the primer roller and the thermocyclers
        var hardware = Get<IHardwareInfo>();
        foreach (var sensor in hardware.ThermoCyclerModules.Select(t => t.PlatePresenceSensor).Append(hardware.PrimerRollerModule.PlatePresenceSensor))
        {
            ((TrueFalseSensorSimulator)sensor.BaseSensor).SetValue(false);
        }

        Get<IMicroplateReferenceRepositoryUpdater>().UpdateFromFiles();
        Get<IInitializeOperator>().Initialize().GetAwaiter().GetResult();
        new ApplicationBuilder(Services).SetupModuleEvents();
        Get<INormalOperatorInitializer>().StartWorker();
    }

    public SuiteFixture Suite { get; }

    public ServiceProvider Services { get; }

    public T Get<T>() => Services.GetRequiredService<T>();

    public DrawerModule Drawer(int id) => (DrawerModule)Get<IHardwareInfo>().DrawerModules[id];

    /// <summary>The drawer's button, pressed as the hardware reports it.</summary>
    public void PressButton(int drawer) => ((TwoStateActuatorSimulator)Drawer(drawer).DrawerArm.Actuator.BaseActuator).TriggerToggleStateEvent();

    /// <summary>Plates put in the slots of an ejected drawer (their sensors see them) and the barcode the scanner will read.</summary>
    public void PutPlate(int drawer, int slot, string barcode)
    {
        ((TrueFalseSensorSimulator)Drawer(drawer).Slots[slot].PlateSensor.BaseSensor).SetValue(true);
        ((BarcodeScannerSimulator)Get<IHardwareInfo>().BarcodeScannerModule.Scanner).SetScanValue(barcode);
    }

    /// <summary>The seed plate's definition under another barcode and uuid, with a short run: prime and roll,
    /// one second at 25 °C, imaging of one channel.</summary>
    public static JObject PlateJson(string barcode)
    {
        var plate = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/SuiteServer/seed.json")))["plates"]![0]!;
        plate["barcode"] = barcode;
        plate["uuid"] = Guid.NewGuid().ToString();
        plate["dpcrRunSteps"] = JArray.Parse("""
            [ { "index": 0, "velocityProfile": "default", "status": "NotCompleted" },
              { "index": 1, "status": "NotCompleted", "cycles": [ { "index": 0, "numberOfCycles": 1,
                "cyclingSteps": [ { "index": 0, "temperature": 25.0, "duration": 1, "rampingSpeed": 2.0 } ] } ] },
              { "index": 2, "status": "NotCompleted", "referenceChannel": "REF1",
                "imagingChannels": [ { "filterName": "FAM", "excitation": "FAM", "emission": "FAM", "durationOfExposure": 100, "gain": 1.0 } ] } ]
            """);
        return plate;
    }

    public void TakePlate(int drawer, int slot) => ((TrueFalseSensorSimulator)Drawer(drawer).Slots[slot].PlateSensor.BaseSensor).SetValue(false);

    /// <summary>A plate the Suite knows; its uuid.</summary>
    public string SeedSuitePlate(string barcode)
    {
        var plate = PlateJson(barcode);
        Suite.Http.PostAsync(new Uri(new Uri(Suite.SuiteUrl), "/_stub/plates"),
            new StringContent(plate.ToString(), System.Text.Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
        return (string)plate["uuid"];
    }

    public static void WaitUntil(Func<bool> condition, string what, int seconds = 60)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.UtcNow > end)
            {
                throw new TimeoutException(what);
            }

            Thread.Sleep(100);
        }
    }

    /// <summary>The drawers write their slots' plate presence into the program's Config (the shipped files say empty),
    /// the modules their latched errors into *.var.json files.</summary>
    private static void RestoreShippedSlotsStatus()
    {
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Config"), "*.var.json", SearchOption.AllDirectories)
                     .Where(f => !f.EndsWith("SystemSettings.var.json")))
        {
            File.Delete(file);
        }

        var shipped = Path.Combine(AppContext.BaseDirectory, "../../../../../Flash.UIService/Config/Drawer/SlotsStatus");
        foreach (var file in Directory.GetFiles(shipped))
        {
            File.Copy(file, Path.Combine(AppContext.BaseDirectory, "Config/Drawer/SlotsStatus", Path.GetFileName(file)), true);
        }
    }

    public void Dispose()
    {
        Services.Dispose();
        RestoreShippedSlotsStatus();
        SqliteConnection.ClearAllPools();
        File.Delete(_database);
    }
}
