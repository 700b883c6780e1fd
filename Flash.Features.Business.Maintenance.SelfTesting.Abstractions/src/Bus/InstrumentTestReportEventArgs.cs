namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions.Bus;

/// <summary>
/// One instrument test report published on the event bus for the UI.
/// </summary>
public class InstrumentTestReportEventArgs : EventArgs
{
    public InstrumentTestReportEventArgs(InstrumentTestReport report)
    {
        Report = report;
    }

    public InstrumentTestReport Report { get; }
}
