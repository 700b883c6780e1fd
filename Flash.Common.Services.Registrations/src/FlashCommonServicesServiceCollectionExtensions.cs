using Flash.Common.Services.HardwareInfo;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.JournalLogs;
using Flash.Common.Services.JournalLogs.Abstractions;
using Flash.Common.Services.LoggedUser;
using Flash.Common.Services.LoggedUser.Abstractions;
using Flash.Common.Services.Rebooting;
using Flash.Common.Services.Rebooting.Abstractions;
using Flash.Common.Services.RemovableDisk;
using Flash.Common.Services.RemovableDisk.Abstractions;
using Flash.Common.Services.SystemInfo;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Utils.Serialization.Json;
using Flash.Utils.Time;
using Flash.Utils.Time.PeriodicTimer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Talbetra.Flash.Common.Linux.Processes;

namespace Flash.Common.Services.Registrations;

public static class FlashCommonServicesServiceCollectionExtensions
{
    /// <summary>
    /// The common services: system information and device name, the logged-in user (one for the whole program),
    /// software restart, removable disk, journal logs, the hardware info over the built modules, and the clock, timers and
    /// process launcher they use, and the JSON converter the NorvoLio and Suite clients take.
    /// </summary>
    public static IServiceCollection AddFlashCommonServices(this IServiceCollection services)
    {
        services.TryAddSingleton<ISystemClock, SystemClock>();
        services.TryAddSingleton<IDelayer, Delayer>();
        services.TryAddSingleton<IPeriodicTimerCreator, PeriodicTimerCreator>();
        services.TryAddSingleton<IProcessLauncher, ProcessLauncher>();
        services.TryAddSingleton<IJsonConverter, JsonConverter>();

        services.AddSingleton<ISystemInformationProvider, SystemInformationProvider>();
        services.AddSingleton<ISystemService, SystemService>();
        services.AddSingleton<ILoggedUserService, LoggedUserService>();
        services.AddSingleton<IRebootingService, RebootingService>();
        services.AddSingleton<IRemovableDiskService, RemovableDiskService>();
        services.AddSingleton<IJournalLogsService, JournalLogsService>();
        services.AddSingleton<IHardwareInfo, HardwareInfo.HardwareInfo>();

        return services;
    }
}
