using System;
using System.Threading;

namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

/// <summary>
/// A module that runs its own self test and reports each step.
/// </summary>
public interface ISelfTestModule
{
    string Name { get; }

    void StartSelfTest(IProgress<InstrumentTestReport> progressReport, bool isExtendedTest, CancellationToken cancellationToken);
}
