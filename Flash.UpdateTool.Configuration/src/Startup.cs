/*
 * Sets up log4net from the resolved "Tools.Log.config" and registers the tool's services for
 * dependency injection. Configuration and argument providers are singletons shared by every
 * consumer. Commands and services are transient, so each resolution builds a fresh instance.
 */
namespace Flash.UpdateTool.Configuration;

using System.Collections.Generic;
using System.IO;
using ConsoleTool.Core;
using ConsoleTool.Core.Helpers;
using ConsoleTool.Core.Interfaces;
using Commands;
using Data;
using log4net.Config;
using Microsoft.Extensions.DependencyInjection;
using Services;
using Utils.FileSystem;

public class Startup : IStartup<Configuration>
{
    public void Configure(ServiceCollection serviceCollection, Configuration toolConfiguration)
    {
        XmlConfigurator.Configure(new FileInfo(FilePathResolver.ResolvePath("Tools.Log.config")));
        serviceCollection.AddSingleton<IConfigurationProvider<Configuration>, ConfigurationProvider<Configuration>>();
        serviceCollection.AddSingleton<IArgumentsProvider, ArgumentsProvider>();
        // The routing table is built once, on first resolution of this singleton. The empty key
        // maps to MigrateCommand and both help flags map to HelpCommand.
        serviceCollection.AddSingleton<IRoutingProvider>(sp =>
        {
            var routingProvider = new RoutingProvider();
            routingProvider.Initialize(new Dictionary<string, Type>()
            {
                { string.Empty, typeof(MigrateCommand) },
                { "-h", typeof(HelpCommand) },
                { "--help", typeof(HelpCommand) }
            });
            return routingProvider;
        });

        serviceCollection.AddTransient<MigrateCommand>();
        serviceCollection.AddTransient<HelpCommand>();

        // InstrumentService and PlexTypeService read ConfigPath from the shared IArgumentsProvider
        // in their constructors.
        serviceCollection.AddTransient<IInstrumentService, InstrumentService>();
        serviceCollection.AddTransient<IMigratorService, MigratorService>();
        serviceCollection.AddTransient<ISystemFeaturesMigrator, SystemFeaturesMigrator>();
        serviceCollection.AddTransient<IFileCommands, FileCommands>();
        serviceCollection.AddTransient<IPlexTypeService, PlexTypeService>();
        serviceCollection.AddTransient<ISystemFeaturesService, SystemFeaturesService>();
        serviceCollection.AddTransient<IFileProvider, FileProvider>();
        serviceCollection.AddTransient<IFileSystemUtility>(sp => 
            new FileSystemUtility(null!)
        );
    }
}
