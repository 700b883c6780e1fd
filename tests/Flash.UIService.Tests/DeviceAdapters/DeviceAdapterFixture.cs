using Flash.Infrastructure.DeviceAdapters.Registrations;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Talbetra.Flash.Common.Logger;

namespace Flash.UIService.Tests.DeviceAdapters;

/// <summary>
/// The services as AddDeviceAdapters registers them, and the shipped settings files.
/// </summary>
internal static class DeviceAdapterFixture
{
    public static ServiceProvider Services()
    {
        var services = new ServiceCollection();
        services.AddSingleton<ICSWLogger>(new CSWLogger(LogManager.GetLogger(typeof(DeviceAdapterFixture))));
        services.AddDeviceAdapters();
        return services.BuildServiceProvider();
    }

    public static T ShippedSetting<T>(string configFile, string section) =>
        JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Config", configFile)))[section]!.ToObject<T>();
}
