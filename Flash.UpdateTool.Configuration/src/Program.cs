/*
 * Builds the console host from Startup and Configuration and runs it with the command-line
 * arguments and the named settings file.
 */
namespace Flash.UpdateTool.Configuration;

using ConsoleTool.Core;
using Data;

internal class Program
{
    private static async Task Main(string[] args)
    {
        await ConsoleAppBuilder.Build<Startup, Configuration>(null)!
            .Run<Configuration>(args, "flash.updatetool.configuration.settings.json");
    }
}
