using System.Reflection;
using ConsoleTool.Core;
using Flash.UpdateTool.Configuration.Services;
using log4net;
using log4net.Appender;
using log4net.Config;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ToolConfiguration = Flash.UpdateTool.Configuration.Data.Configuration;

namespace Flash.UpdateTool.Configuration.Tests;

/// <summary>
///     The tool's jobs, run as Program runs them.
/// </summary>
public class ToolJobsTests
{
    private const string SettingsFile = "flash.updatetool.configuration.settings.json";

    private static Task Run(params string[] args) =>
        ConsoleAppBuilder.Build<Startup, ToolConfiguration>(null)!.Run<ToolConfiguration>(args, SettingsFile);

    [Fact]
    public async Task Help_PrintsUsage()
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            await Run("--help");
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains("Usage:", output.ToString());
        Assert.Contains("-h ", output.ToString());
    }

    [Fact]
    public async Task NoCommand_MigratesTheConfigurationFolder()
    {
        using var config = new TempConfig()
            .Write("Instrument.json", """{"Type":"P1","Version":"D","SerialNumber":"SN1"}""")
            .Write("SuiteConnectionSettings.json", "new").Write("SuiteConnectionSettings.json.old", "old")
            .Write("Hand/Hand.json", "new").Write("Hand/Hand.json.old", "old")
            .Write("Hand/Hand.var.json", "new").Write("Hand/Hand.var.json.old", "old")
            .Write("SystemFeature.json", "{}").Write("SystemFeature.json.old", "{}");

        await Run("--ConfigPath", config.Path);

        Assert.Equal("old", config.Read("SuiteConnectionSettings.json"));
        Assert.Equal("new", config.Read("Hand/Hand.json"));
        Assert.Equal("old", config.Read("Hand/Hand.var.json"));
        Assert.Empty(Directory.GetFiles(config.Path, "*.old", SearchOption.AllDirectories));
    }

    [Fact]
    public void UpdatePlexType_InstrumentSettingsMissing_IsReported()
    {
        using var config = new TempConfig().Write("SystemFeature.json", "{}");
        using var services = config.Services();
        var appender = new MemoryAppender();
        BasicConfigurator.Configure(LogManager.GetRepository(Assembly.GetAssembly(typeof(Startup))!), appender);

        services.GetRequiredService<IPlexTypeService>().UpdatePlexType("D", "P1", [], config.File("SystemFeature.json"));

        Assert.Contains(appender.GetEvents(), e => e.RenderedMessage.Contains("Instrument settings missing in " + config.File("Instrument.D.P1.json")));
        Assert.False(config.Exists("Instrument.D.P1.json"));
    }
}
