using Flash.Driver;
using Flash.Driver.Motor;
using Flash.Storages.Registrations;
using InstrumentInterface;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Motor;

namespace Flash.UIService.Tests.Driver;

/// <summary>
/// The services as the backend joins them (settings cache on the shipped Config folder, then
/// ConfigureFlashDriverServices), with the instrument bus started.
/// </summary>
public sealed class DriverFixture : IDisposable
{
    public DriverFixture()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        var services = new ServiceCollection();
        services.AddSingleton<ICSWLogger>(Logger);
        services.AddCacheService();
        services.ConfigureFlashDriverServices();
        Services = services.BuildServiceProvider();
        Started = Services.GetRequiredService<IInstrumentFunctionLifecycleService>().Initialize();
    }

    public ICSWLogger Logger { get; } = new CSWLogger(LogManager.GetLogger(typeof(DriverFixture)));

    public ServiceProvider Services { get; }

    public bool Started { get; }

    public InstrumentFunction Bus => Services.GetRequiredService<InstrumentFunction>();

    public ITeldedexDependenciesProvider Provider => Services.GetRequiredService<ITeldedexDependenciesProvider>();

    public static T Setting<T>(string json) => JsonConvert.DeserializeObject<T>(json);

    /// <summary>
    /// A motor of 0..upperLimit steps; 0.01 mm per step with an offset of 5 mm.
    /// </summary>
    public static string MotorJson(string type, string deviceId, short upperLimit = 2000, int timeModifier = 10, string extra = "") => $$"""
        {
          "Name": "{{deviceId}}Motor", "Type": "{{type}}", "DeviceId": "{{deviceId}}", {{extra}}
          "EnableExternalPower": false, "CooldownDuration": 0,
          "Movement": { "Acceleration": 200, "HomeAcceleration": 200, "HomeVelocity": 50, "MaxAcceleration": 500,
                        "MaxVelocity": 100, "MinAcceleration": 1, "MinVelocity": 1, "Velocity": 50, "Timeout": 5 },
          "Firmware": { "MicroStepPerStep": 16, "MotorFlags": 0, "Encoder": null, "HoldCurrent": 0.2, "HomingCurrent": 0.3,
                        "TravelCurrent": 0.5, "HomeOffset": 0, "LowerLimitStep": 0, "UpperLimitStep": {{upperLimit}},
                        "StallGuard": { "Tuning": 0, "LowerVelocityStep": 0, "UpperVelocityStep": 0 } },
          "Simulation": { "LimitTolerance": 0, "FwId": 3, "TimeModifier": {{timeModifier}}, "UpdateInterval": 10, "MotionProfile": "Trapezoid" },
          "PositionMapper": { "UnitPerStep": 0.01, "Offset": 5 }
        }
        """;

    public FlashMotor Motor(string type, string deviceId, short upperLimit = 2000, int timeModifier = 10) =>
        new MotorFactory(Provider, Logger).Create(Setting<MotorSetting>(MotorJson(type, deviceId, upperLimit, timeModifier)));

    public void Dispose()
    {
        Services.GetRequiredService<IInstrumentFunctionLifecycleService>().Shutdown();
        Services.Dispose();
    }
}
