namespace ConsoleTool.Core.Interfaces;

public interface IArgumentsProvider
{
    /// <summary>The named value from the command line, else from the settings file, else null.</summary>
    string Get(string key);
}
