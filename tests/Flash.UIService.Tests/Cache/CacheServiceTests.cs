using Flash.Common.Configuration.InstrumentSettings;
using Flash.Common.Instrument;
using Flash.Configuration;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.Registrations;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;
using Xunit;

namespace Flash.UIService.Tests.Cache;

/// <summary>
/// The settings cache on the shipped Config folder, set up as Program does (working folder = program folder).
/// </summary>
[Collection("Config")]
public class CacheServiceTests
{
    public CacheServiceTests() => Directory.SetCurrentDirectory(AppContext.BaseDirectory);

    private static ServiceProvider Services()
    {
        var services = new ServiceCollection();
        services.AddSingleton<ICSWLogger>(new CSWLogger(LogManager.GetLogger(typeof(CacheServiceTests))));
        services.AddCacheService();
        return services.BuildServiceProvider();
    }

    [Fact]
    public void InstrumentSettingsComeFromTheTypeFileWithTheSimOverlay()
    {
        var instrument = Services().GetRequiredService<ICacheService>().GetInstrumentSettingsJson();

        Assert.Equal(InstrumentInterfaceType.FakeInstrumentFunction, instrument.InstrumentInterface);
        Assert.Equal(InstrumentType.P8, instrument.Type);
        Assert.Equal("D.P8", Services().GetRequiredService<ICacheImmutabilities>().InstrumentAndVersion);
    }

    [Fact]
    public void SavedChangeGoesToTheVarOverlayAndIsReadBack()
    {
        var varFile = Path.Combine(AppContext.BaseDirectory, "Config", "SystemSettings.var.json");
        try
        {
            using (var provider = Services())
            {
                var settings = provider.GetRequiredService<ICacheService>().GetSystemSettings();
                settings.HandHomingTimeIntervalInHours = 6;
                provider.GetRequiredService<IConfigFileSaver>().Save(settings, ConfigCacheKey.SystemSettings);
            }

            Assert.True(File.Exists(varFile));
            Assert.Equal(6, Services().GetRequiredService<ICacheService>().GetSystemSettings().HandHomingTimeIntervalInHours);
        }
        finally
        {
            File.Delete(varFile);
        }
    }

    [Fact]
    public void ReadingAKeyAsAnotherTypeIsRefused()
    {
        var cache = Services().GetRequiredService<ICacheService>();

        Assert.Throws<IncorrectCacheItemTypeException>(() => cache.GetConfigCacheItem<SystemSettings>(ConfigCacheKey.ApplicationSettings));
    }
}
