/*
 * Tells suite connection modes apart by case-insensitive substring checks on the URL; a URL
 * containing both words satisfies both checks.
 */
using Flash.DataModel.Suite;

namespace Flash.Configuration.Extensions;

public static class SuiteConnectionSettingsExtensions
{
    public static bool LocalhostMode(this SuiteConnectionSettings config)
        => config.Url.ToLower().Contains(Constants.SUITE_LOCALHOST_URL);

    public static bool SimulateMode(this SuiteConnectionSettings config)
        => config.Url.ToLower().Contains(Constants.SUITE_SIMULATION_URL);
}
