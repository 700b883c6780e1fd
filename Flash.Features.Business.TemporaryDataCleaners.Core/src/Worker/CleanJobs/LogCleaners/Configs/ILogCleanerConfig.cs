namespace Flash.Features.Business.TemporaryDataCleaners.Core.Worker.CleanJobs.LogCleaners.Configs;

public interface ILogCleanerConfig
{
    /// <summary>Name of the log cleaner it configures, followed by "Config".</summary>
    string LogCleanerType { get; }

    string LogLocation { get; }

    string LogFilePattern { get; }

    int StandardLogRetentionPeriod { get; }
}
