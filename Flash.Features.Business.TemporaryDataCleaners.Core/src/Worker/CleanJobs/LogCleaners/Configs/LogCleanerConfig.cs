namespace Flash.Features.Business.TemporaryDataCleaners.Core.Worker.CleanJobs.LogCleaners.Configs;

internal sealed class LogCleanerConfig : ILogCleanerConfig
{
    public LogCleanerConfig(string logCleanerType, string logLocation, string logFilePattern, int standardLogRetentionPeriod)
    {
        LogCleanerType = logCleanerType;
        LogLocation = logLocation;
        LogFilePattern = logFilePattern;
        StandardLogRetentionPeriod = standardLogRetentionPeriod;
    }

    public string LogCleanerType { get; }

    public string LogLocation { get; }

    public string LogFilePattern { get; }

    public int StandardLogRetentionPeriod { get; }
}
