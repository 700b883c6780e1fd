using Flash.Feature.LowLevel.InstrumentRegistration.Abstractions;
using Flash.Feature.LowLevel.InstrumentRegistration.Registrations;
using Flash.Features.Business.LabwareFiles.Abstractions;
using Flash.Features.Business.LabwareFiles.Registrations;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Connectors;

/// <summary>
/// What the sustainer asks for once the Suite is reached: registering the instrument and taking its labware files.
/// </summary>
[Collection(SuiteCollection.Name)]
public class RegistrationAndLabwareTests
{
    private readonly SuiteFixture _suite;

    public RegistrationAndLabwareTests(SuiteFixture suite) => _suite = suite;

    [Fact]
    public async Task InstrumentRegistersAndLabwareFilesArrive()
    {
        using var services = _suite.Services(more: s => s.AddInstrumentRegistration().AddLabwareFiles());
        var labwareFile = Path.Combine(AppContext.BaseDirectory, "Config/Labware/SeedLabware.json");
        try
        {
            await services.GetRequiredService<IInstrumentRegistrationService>().RegisterAsync();
            await services.GetRequiredService<ILabwareSynchronizingService>().UpdateLabwareFilesAsync();

            Assert.NotEmpty(_suite.Received()["registrations"]!);
            Assert.Contains("SeedLabware", File.ReadAllText(labwareFile));
        }
        finally
        {
            File.Delete(labwareFile);
        }
    }
}
