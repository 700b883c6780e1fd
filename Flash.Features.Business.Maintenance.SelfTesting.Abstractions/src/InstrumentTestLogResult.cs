namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

/// <summary>
/// The self-test log the UI sends to be saved as a hardware diagnostics report.
/// </summary>
public class InstrumentTestLogResult
{
    public string LogResult { get; set; }
}
