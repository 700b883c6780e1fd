namespace Flash.UpdateTool.Configuration.Data;

/// <summary>
///     Content of flash.updatetool.configuration.settings.json.
/// </summary>
public class Configuration
{
    public InstrumentMigration InstrumentMigration { get; set; } = new();
}
