namespace ConsoleTool.Core;

using Newtonsoft.Json.Linq;

/// <summary>
///     The command line and the raw settings file of the running tool.
/// </summary>
public class ConsoleAppContext
{
    public ConsoleAppContext(string[] arguments, JObject settings)
    {
        Arguments = arguments;
        Settings = settings;
    }

    public string[] Arguments { get; }

    public JObject Settings { get; }
}
