namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

public enum InstrumentTestReportType
{
    Log,
    Debug,
    Success,
    Warning,
    Error,
    Failed,
    Aborted,
    Finished,
    IterationProgress
}
