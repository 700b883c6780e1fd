using Flash.Common.ServiceResponse;
using Flash.Connectors.SuiteConnector.Abstractions.Api;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Plate;
using Flash.Connectors.SuiteConnector.Abstractions.Api.TestConnection;
using Flash.DataModel.Suite;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Xunit;

namespace Flash.UIService.Tests.Connectors;

/// <summary>
/// The Suite connector (015/023) as AddSuiteConnector registers it, against the Suite stand-in.
/// </summary>
[Collection(SuiteCollection.Name)]
public class SuiteConnectorTests
{
    private const string FREE_PLATE = "5eed0001-0000-1000-8000-000000000001";
    private const string PLATE_LOCKED_ELSEWHERE = "5eed0002-0000-1000-8000-000000000002";
    private readonly SuiteFixture _suite;

    public SuiteConnectorTests(SuiteFixture suite) => _suite = suite;

    [Fact]
    public async Task PlateIsLookedUpLockedCreatedAndUnlocked()
    {
        var plates = _suite.Services().GetRequiredService<IPlateApiService>();

        var found = await plates.GetPlatesAsync(new PlateQueryParameter { Barcode = "SEED-PLATE-0001" });
        var locked = await plates.LockPlateAsync(FREE_PLATE);
        var created = await plates.PostPlateAsync(new FlashPlateInfoParamHelper(
            JsonConvert.SerializeObject(new { name = "Created by test", barcode = "TEST-CREATED-1", plateType = "Q24HVH1" }), "TestUserAdmin"));
        var unlocked = await plates.UnlockPlateAsync(FREE_PLATE);

        Assert.Equal(FREE_PLATE, Assert.Single(found).Uuid);
        Assert.Equal(ServiceResponseCode.Ok, locked.ErrorStatus);
        Assert.False(string.IsNullOrEmpty(created.Uuid));
        Assert.Equal(ServiceResponseCode.Ok, unlocked);
    }

    [Fact]
    public async Task LockOfAPlateLockedByAnotherInstrumentIsRejected()
    {
        var plate = await _suite.Services().GetRequiredService<IPlateApiService>().LockPlateAsync(PLATE_LOCKED_ELSEWHERE);

        Assert.Equal(ServiceResponseCode.ResultRejectedByOwnershipControl, plate.ErrorStatus);
    }

    [Fact]
    public async Task SimulationModeLooksThePlateUpThroughTheTwin()
    {
        using var services = _suite.Services(simulation: true);
        var fakeCases = services.GetRequiredService<ICacheService>().GetFakeTestCases();
        fakeCases.PlateInfos.Add(new FlashPlateInfo { Uuid = FREE_PLATE, Barcode = "SEED-PLATE-0001" });

        var found = await services.GetRequiredService<IPlateApiService>().GetPlatesAsync(new PlateQueryParameter { Barcode = "SEED-PLATE-0001" });

        Assert.Equal(FREE_PLATE, Assert.Single(found).Uuid);
        Assert.Contains("Simulation", services.GetRequiredService<IPlateApiService>().GetType().Name);
    }

    [Fact]
    public async Task ConnectionTestSucceedsAndFailsWhenTheSuiteIsDown()
    {
        var tester = _suite.Services().GetRequiredService<ITestConnectionService>();
        var settings = new SuiteConnectionSettings { Url = _suite.SuiteUrl };

        var up = await tester.TestConnectionWithAuthorizationAsync(settings, CancellationToken.None);
        _suite.StopSuite();
        try
        {
            var down = await tester.TestConnectionWithoutAuthorizationAsync(settings, CancellationToken.None);

            Assert.Equal(ServiceResponseCode.Success, up.ToServiceResponseCode());
            Assert.NotEqual(ServiceResponseCode.Success, down.ToServiceResponseCode());
        }
        finally
        {
            _suite.StartSuite();
        }
    }

    [Fact]
    public async Task ConnectionTestOfANewSuiteRefusesACertificateThatIsNotTrusted()
    {
        // the stand-in under another name than the connected one; its self-signed certificate is not trusted by this process
        var tester = _suite.Services().GetRequiredService<ISuiteConnectionTesterClient>();
        var newSuite = new SuiteConnectionSettings { Url = _suite.SuiteUrl.Replace("127.0.0.1", "localhost") };

        await Assert.ThrowsAsync<HttpRequestException>(() => tester.TestConnectionAsync(newSuite, false));
    }
}
