using Flash.Common.Instrument;
using Flash.UpdateTool.Configuration.Data;
using Flash.UpdateTool.Configuration.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UpdateTool.Configuration.Tests;

/// <summary>
///     MigratorService's rules for one file, and the plex type read from the old system features.
/// </summary>
public class MigratorRulesTests
{
    private static void Migrate(TempConfig config, string newFile, InstrumentMigration settings)
    {
        using var services = config.Services();
        var oldFile = config.Exists(newFile + ".old") ? config.File(newFile + ".old") : string.Empty;
        services.GetRequiredService<IMigratorService>().Migrate(config.File(newFile), oldFile, settings, "D", "P1");
    }

    [Fact]
    public void RemoveFiles_DeletesNewAndOld()
    {
        using var config = new TempConfig().Write("Obsolete.json", "new").Write("Obsolete.json.old", "old");

        Migrate(config, "Obsolete.json", new InstrumentMigration { RemoveFiles = ["Obsolete.json"] });

        Assert.False(config.Exists("Obsolete.json"));
        Assert.False(config.Exists("Obsolete.json.old"));
    }

    [Fact]
    public void KeepOldFiles_VersionedFile_TakesTheOldUnversionedFile()
    {
        using var config = new TempConfig().Write("Hand.D.P1.json", "new").Write("Hand.json.old", "old");

        Migrate(config, "Hand.D.P1.json", new InstrumentMigration { KeepOldFiles = ["Hand.json"] });

        Assert.Equal("old", config.Read("Hand.D.P1.json"));
        Assert.False(config.Exists("Hand.json.old"));
    }

    [Fact]
    public void RenameFiles_OldContentMovesToTheNewName()
    {
        using var config = new TempConfig().Write("NewName.json", "new").Write("OldName.json.old", "old");

        Migrate(config, "NewName.json", new InstrumentMigration
        {
            RenameFiles = new Dictionary<string, string> { ["OldName.json"] = "NewName.json" }
        });

        Assert.Equal("old", config.Read("NewName.json"));
        Assert.False(config.Exists("OldName.json.old"));
    }

    [Fact]
    public void UpdateFileFields_MergesOldFieldsIntoTheVarFile()
    {
        using var config = new TempConfig()
            .Write("Imager.json", """{"Camera":{"Gain":1,"Exposure":10}}""")
            .Write("Imager.json.old", """{"Camera":{"Gain":5,"Exposure":50}}""")
            .Write("Imager.var.json", """{"Led":3}""")
            .Write("PartialModels/Imager.json", """{"Camera":{"Gain":0}}""");
        var currentDirectory = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(config.Path);
        try
        {
            Migrate(config, "Imager.json", new InstrumentMigration
            {
                UpdateFileFields = new Dictionary<string, string[]> { ["Imager.json"] = ["Camera.Gain"] }
            });
        }
        finally
        {
            Directory.SetCurrentDirectory(currentDirectory);
        }

        Assert.Equal("""{"Led":3,"Camera":{"Gain":5}}""", config.Read("Imager.var.json").Replace(" ", "").Replace("\n", "").Replace("\r", ""));
        Assert.False(config.Exists("Imager.json.old"));
    }

    [Fact]
    public void NoOldFile_NewFileIsLeftAsItIs()
    {
        using var config = new TempConfig().Write("Drawer.json", "new");

        Migrate(config, "Drawer.json", new InstrumentMigration { KeepOldFiles = ["Drawer.json"] });

        Assert.Equal("new", config.Read("Drawer.json"));
    }

    [Fact]
    public void VarFileWithOnlyAnOldStyleOldFile_IsNotDeleted()
    {
        using var config = new TempConfig().Write("Motion.var.json", "new").Write("Motion.var.old.json", "old");

        Migrate(config, "Motion.var.json", new InstrumentMigration());

        Assert.Equal("new", config.Read("Motion.var.json"));
    }

    [Theory]
    [InlineData("""{"ImagingFeature":{"AvailableImagingFilters":[{"Filter":"FAM"},{"Filter":"HEX"}]}}""", null, PlexType.DualPlex)]
    [InlineData("""{"ImagingFeature":{"AvailableImagingFilters":[{"Filter":"FAM"},{"Filter":"HEX"}]}}""",
        """{"ImagingFeature":{"AvailableImagingFilters":[{"Filter":"FAM"},{"Filter":"HEX"},{"Filter":"ROX"}]}}""", PlexType.FivePlex)]
    [InlineData("""{"ImagingFeature":{"AvailableImagingFilters":[{"Filter":"FAM"},{"Filter":"HEX"}]}}""",
        """{"ImagingFeature":{"AvailableImagingFilters":[]}}""", PlexType.DualPlex)]
    public void GetPlexType_CountsOldFiltersWithTheVarOverlayFirst(string oldJson, string oldVarJson, PlexType expected)
    {
        using var config = new TempConfig().Write("SystemFeature.json.old", oldJson);
        if (oldVarJson != null)
        {
            config.Write("SystemFeature.var.json.old", oldVarJson);
        }
        using var services = config.Services();

        var plexType = services.GetRequiredService<ISystemFeaturesService>().GetPlexType(config.File("SystemFeature.json"));

        Assert.Equal(expected, plexType);
    }

    [Fact]
    public void GetPlexType_WithoutOldSystemFeatures_IsFivePlex()
    {
        using var config = new TempConfig();
        using var services = config.Services();

        var plexType = services.GetRequiredService<ISystemFeaturesService>().GetPlexType(config.File("SystemFeature.json"));

        Assert.Equal(PlexType.FivePlex, plexType);
    }
}
