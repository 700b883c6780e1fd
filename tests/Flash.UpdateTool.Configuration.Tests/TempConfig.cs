using ConsoleTool.Core;
using ToolConfiguration = Flash.UpdateTool.Configuration.Data.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

// The tests share the console, the exit code and the current directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Flash.UpdateTool.Configuration.Tests;

/// <summary>
///     A temporary configuration folder, and the tool's services joined by its Startup.
/// </summary>
public sealed class TempConfig : IDisposable
{
    public TempConfig()
    {
        Path = Directory.CreateTempSubdirectory("updatetool").FullName;
    }

    public string Path { get; }

    public string File(string name) => System.IO.Path.Combine(Path, name);

    public TempConfig Write(string name, string content)
    {
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(File(name))!);
        System.IO.File.WriteAllText(File(name), content);
        return this;
    }

    public string Read(string name) => System.IO.File.ReadAllText(File(name));

    public bool Exists(string name) => System.IO.File.Exists(File(name));

    public ServiceProvider Services()
    {
        var services = new ServiceCollection();
        var configuration = new ToolConfiguration();
        services.AddSingleton(configuration);
        services.AddSingleton(new ConsoleAppContext(["--ConfigPath", Path], new JObject()));
        new Startup().Configure(services, configuration);
        return services.BuildServiceProvider();
    }

    public void Dispose() => Directory.Delete(Path, true);
}
