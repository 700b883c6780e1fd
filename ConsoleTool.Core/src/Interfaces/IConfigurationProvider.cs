namespace ConsoleTool.Core.Interfaces;

public interface IConfigurationProvider<out TConfig>
{
    TConfig GetConfiguration();
}
