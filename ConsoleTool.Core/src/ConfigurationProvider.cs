namespace ConsoleTool.Core;

using Interfaces;

public class ConfigurationProvider<TConfig> : IConfigurationProvider<TConfig>
{
    private readonly TConfig _configuration;

    public ConfigurationProvider(TConfig configuration)
    {
        _configuration = configuration;
    }

    public TConfig GetConfiguration() => _configuration;
}
