using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Driver;
using Flash.Storages.Registrations;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Interfaces;
using Xunit;

namespace Flash.UIService.Tests.Driver;

[Collection("Config")]
public class FirmwareTests : IClassFixture<DriverFixture>
{
    private readonly DriverFixture _fixture;

    public FirmwareTests(DriverFixture fixture) => _fixture = fixture;

    private static IFirmwareCompatibilityChecker Checker(IDictionary<DeviceType, int> hardwareVersions)
    {
        var services = new ServiceCollection();
        services.AddSingleton<ICSWLogger>(new CSWLogger(LogManager.GetLogger(typeof(FirmwareTests))));
        services.AddSingleton<IHardwareInfo>(new HardwareVersions(hardwareVersions));
        services.AddCacheService();
        services.ConfigureFlashDriverServices();
        return services.BuildServiceProvider().GetRequiredService<IFirmwareCompatibilityChecker>();
    }

    private static string CompatibilityFile()
    {
        var file = Path.Combine(Path.GetTempPath(), $"FlashFirmwareCompatibility-{Guid.NewGuid():N}.json");
        File.WriteAllText(file, JsonConvert.SerializeObject(new FlashFirmwareCompatibility
        {
            FlashFirmwareVersions =
            {
                new FlashFirmwareVersion { CompatibleDeviceId = { DeviceType.HandX, DeviceType.HandY }, CompatibleHardwareVersion = { 1, 2 } }
            }
        }));
        return file;
    }

    [Fact]
    public void FirmwareIsCompatibleWithTheDevicesHardwareVersions()
    {
        var file = CompatibilityFile();
        try
        {
            // the instrument-level entries are left out of the check
            var checker = Checker(new Dictionary<DeviceType, int> { [DeviceType.HandX] = 1, [DeviceType.HandY] = 2, [DeviceType.IG600] = 9 });

            Assert.True(checker.IsCompatible(file, out var code));
            Assert.Equal(FirmwareCompatibilityCheckFailureCode.None, code);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Theory]
    [InlineData(DeviceType.HandY, 3, FirmwareCompatibilityCheckFailureCode.VersionNotCompatible)]
    [InlineData(DeviceType.Fill, 1, FirmwareCompatibilityCheckFailureCode.MissingDevice)]
    public void CompatibilityCheckFailsOnAnUnknownVersionOrDevice(DeviceType device, int version, FirmwareCompatibilityCheckFailureCode expected)
    {
        var file = CompatibilityFile();
        try
        {
            var checker = Checker(new Dictionary<DeviceType, int> { [DeviceType.HandX] = 1, [device] = version });

            Assert.False(checker.IsCompatible(file, out var code));
            Assert.Equal(expected, code);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void FirmwareIsFlashedThroughTheBootloader()
    {
        var file = Path.GetTempFileName();
        try
        {
            var updater = _fixture.Services.GetRequiredService<ITeldedexFirmwareUpdater>();

            Assert.Equal(ServiceResponseCode.Success, updater.Flash(file, DeviceType.PrimingY));
        }
        finally
        {
            File.Delete(file);
        }
    }

    private sealed class HardwareVersions : Fakes.NoModulesHardware
    {
        private readonly IDictionary<DeviceType, int> _versions;

        public HardwareVersions(IDictionary<DeviceType, int> versions) => _versions = versions;

        public override IDictionary<DeviceType, int> GetDeviceHardwareVersion() => _versions;
    }
}
