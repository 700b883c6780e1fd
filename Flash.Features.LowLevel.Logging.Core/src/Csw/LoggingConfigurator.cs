using System.Reflection;
using log4net;
using log4net.Config;

namespace Flash.Features.LowLevel.Logging.Core.Csw;

/// <summary>
/// Sets up log4net for the control software from <c>Config/log4net.config</c> beside the program.
/// </summary>
public static class LoggingConfigurator
{
    public const string ConfigFileName = "log4net.config";

    public static void Configure()
    {
        var repository = LogManager.GetRepository(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly());
        var configFile = new FileInfo(Path.Combine(AppContext.BaseDirectory, "Config", ConfigFileName));
        if (configFile.Exists)
        {
            XmlConfigurator.ConfigureAndWatch(repository, configFile);
        }
        else
        {
            BasicConfigurator.Configure(repository);
        }
    }
}
