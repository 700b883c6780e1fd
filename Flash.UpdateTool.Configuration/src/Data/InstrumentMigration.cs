namespace Flash.UpdateTool.Configuration.Data;

using System.Collections.Generic;

/// <summary>
///     Which configuration files an update removes, keeps from the old installation, renames or
///     merges. Names are paths relative to the configuration folder.
/// </summary>
public class InstrumentMigration
{
    public string[] RemoveFiles { get; set; } = [];

    public string[] SystemFeaturesToBeUpdated { get; set; } = [];

    public string[] KeepOldFiles { get; set; } = [];

    /// <summary>Key: the old file name, Value: the new file name.</summary>
    public IDictionary<string, string> RenameFiles { get; set; } = new Dictionary<string, string>();

    /// <summary>Key: the file, Value: the JSON paths whose old values go into its .var.json.</summary>
    public IDictionary<string, string[]> UpdateFileFields { get; set; } = new Dictionary<string, string[]>();

    /// <summary>Serial numbers of P1 instruments that are 2-plex.</summary>
    public string[] SpecialInstruments { get; set; } = [];
}
