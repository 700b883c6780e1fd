using Flash.DataModel.Profile;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.Registrations;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;
using Xunit;

namespace Flash.UIService.Tests.Modules;

[Collection("Config")]
public class HardwareStatisticsTests : IClassFixture<ModulesFixture>
{
    private readonly ModulesFixture _fixture;

    public HardwareStatisticsTests(ModulesFixture fixture) => _fixture = fixture;

    [Fact]
    public void ImagerUsageIsCountedAndSavedToItsSettingsFile()
    {
        var statistics = _fixture.Services.GetRequiredService<IImagerStatisticsService>();
        statistics.IncrementFilterUsage(OpticalFilter.FAM, OpticalFilter.ROX);
        statistics.IncrementModuleUsageCount(save: true);

        var services = new ServiceCollection();
        services.AddSingleton(_fixture.Logger);
        services.AddCacheService();
        using var fresh = services.BuildServiceProvider();
        var saved = fresh.GetRequiredService<ICacheService>().GetImagerModuleSettings().HardwareStatistic;

        Assert.Equal(1, saved.UsageCount);
        Assert.Equal(1, saved.FilterUsage["FAM/ROX"]);
    }
}
