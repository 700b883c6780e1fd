using Flash.DataModel.Microplate;
using Flash.Features.Business.LabwareFiles.Abstractions;
using Flash.Storages.MicroplateStore;
using Flash.Storages.MicroplateStore.Abstractions;
using Flash.Storages.Registrations;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;
using Xunit;

namespace Flash.UIService.Tests.Storages;

[Collection("Config")]
public class MicroplateStoreTests
{
    private static IMicroplateReferenceRepository LoadedRepository()
    {
        var services = new ServiceCollection();
        services.AddSingleton<ICSWLogger>(new CSWLogger(LogManager.GetLogger(typeof(MicroplateStoreTests))));
        services.AddMicroplateStore();
        var provider = services.BuildServiceProvider();
        provider.GetRequiredService<IMicroplateReferenceRepositoryUpdater>().UpdateFromFiles();
        return provider.GetRequiredService<IMicroplateReferenceRepository>();
    }

    [Fact]
    public void DefinitionLoadsFromItsFileAndItsWellsAreListed()
    {
        var plate = LoadedRepository().GetFirstOrNull("Q24000123");

        Assert.Equal("Q24HVH1", plate.Name);
        var wells = new MicroplatePosIterator(plate, new MicroplatePos(0, 0, 0, 0)).ToList();
        Assert.Equal(24, wells.Count);
        Assert.Equal(new MicroplatePos(1, 5, 0, 0), wells[6]); // rows are imaged back and forth
        Assert.Null(LoadedRepository().GetFirstOrNull("X96000123"));
    }

    [Fact]
    public void UnreadableFileIsLeftOutAndTwoMatchingDefinitionsAreReported()
    {
        var directory = MicroplateReferenceRepositoryUpdater.LabwareDirectory;
        var copy = Path.Combine(directory, "Q24Copy.json");
        var broken = Path.Combine(directory, "Broken.json");
        File.Copy(Path.Combine(directory, "Q24HVH1.json"), copy, true);
        File.WriteAllText(broken, "{ not json");
        try
        {
            var repository = LoadedRepository();

            Assert.True(repository.HasMultiplePlateDefinition("Q24000123"));
            Assert.False(repository.HasMultiplePlateDefinition("X96000123"));
        }
        finally
        {
            File.Delete(copy);
            File.Delete(broken);
        }
    }
}
