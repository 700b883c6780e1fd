namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

/// <summary>
/// One line of an instrument test's progress: its text, its kind, and whether it heads a group of
/// checks (PreProcess) rather than reporting one.
/// </summary>
public class InstrumentTestReport
{
    public InstrumentTestReport(string message, InstrumentTestReportType reportType, bool isPreProcess)
    {
        Message = message;
        ReportType = reportType;
        IsPreProcess = isPreProcess;
    }

    public string Message { get; }

    public InstrumentTestReportType ReportType { get; }

    public bool IsPreProcess { get; }

    public static InstrumentTestReport PreProcess(string message) => new(message, InstrumentTestReportType.Log, true);

    public static InstrumentTestReport Success(string message) => new(message, InstrumentTestReportType.Success, false);

    public override string ToString() => $"{ReportType}: {Message}";
}
