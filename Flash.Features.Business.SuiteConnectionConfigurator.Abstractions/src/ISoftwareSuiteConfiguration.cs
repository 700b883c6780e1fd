using Flash.DataModel.Suite;

namespace Flash.Features.Business.SuiteConnectionConfigurator.Abstractions;

/// <summary>
/// The Suite connection in use: its address settings and the Suite options of the application settings.
/// </summary>
public interface ISoftwareSuiteConfiguration
{
    SuiteConnectionSettings ConnectionSetting { get; }
    string Url { get; }
    bool IgnoreLockApiFailure { get; }
    int ConnectionCheckLoggingIntervalInSeconds { get; }
    string TimeFormat { get; }
}
