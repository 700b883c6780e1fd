namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

/// <summary>
/// One line of an instrument test's progress.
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

    /// <summary>
    /// True for a heading announcing the checks that follow.
    /// </summary>
    public bool IsPreProcess { get; }

    public static InstrumentTestReport Success(string message) =>
        new InstrumentTestReport(message, InstrumentTestReportType.Success, false);

    public static InstrumentTestReport PreProcess(string message) =>
        new InstrumentTestReport(message, InstrumentTestReportType.Log, true);

    public override string ToString() => $"{ReportType}: {Message}";
}
