namespace ConsoleTool.Core;

using System;
using System.IO;
using System.Threading.Tasks;
using Helpers;
using Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

/// <summary>
///     Reads the settings file, builds the services through the startup and runs the command that
///     the first argument routes to. Failures set a non-zero exit code.
/// </summary>
public class ConsoleApp
{
    private readonly object _startup;
    private readonly Action<ServiceCollection>? _configureServices;

    public ConsoleApp(object startup, Action<ServiceCollection>? configureServices)
    {
        _startup = startup;
        _configureServices = configureServices;
    }

    public async Task Run<TConfig>(string[] args, string settingsFileName)
    {
        var settingsPath = FilePathResolver.ResolvePath(settingsFileName);
        if (settingsPath == null)
        {
            await Console.Error.WriteLineAsync($"Settings file '{settingsFileName}' not found");
            Environment.ExitCode = 1;
            return;
        }

        var settings = JObject.Parse(await File.ReadAllTextAsync(settingsPath));
        var configuration = settings.ToObject<TConfig>()!;

        var serviceCollection = new ServiceCollection();
        serviceCollection.AddSingleton(typeof(TConfig), configuration);
        serviceCollection.AddSingleton(new ConsoleAppContext(args, settings));
        ((IStartup<TConfig>)_startup).Configure(serviceCollection, configuration);
        _configureServices?.Invoke(serviceCollection);

        await using var serviceProvider = serviceCollection.BuildServiceProvider();
        var routingProvider = serviceProvider.GetRequiredService<IRoutingProvider>();
        var argument = args.Length == 0 || IsNamedValue(args) ? string.Empty : args[0];
        if (!routingProvider.TryGetCommandType(argument, out var commandType))
        {
            await Console.Error.WriteLineAsync($"Unknown argument '{argument}'");
            Environment.ExitCode = 1;
            return;
        }

        var command = (ICommand)serviceProvider.GetRequiredService(commandType);
        await command.ExecuteAsync();
    }

    private static bool IsNamedValue(string[] args)
    {
        return args[0].Contains('=') || (args[0].StartsWith("--", StringComparison.Ordinal) && args.Length > 1);
    }
}
