using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Commands;

/// <summary>
/// Notifier of the instrument test commands: passes each test report on to the UI.
/// </summary>
public interface IInstrumentTestNotifier : ITriggerNotifier
{
    void NotifySelfCheckReport(InstrumentTestReport report);
}
