namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

/// <summary>
/// A module that runs its own self test, reporting each step as it goes.
/// </summary>
public interface ISelfTestModule
{
    void StartSelfTest(IProgress<InstrumentTestReport> progressReport, bool isExtendedTest, CancellationToken cancellationToken);
}
