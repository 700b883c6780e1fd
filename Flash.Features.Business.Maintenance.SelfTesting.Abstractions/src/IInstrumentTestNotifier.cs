using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;

namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

/// <summary>
/// Notifier of the instrument test commands: passes each test report on to the UI.
/// </summary>
public interface IInstrumentTestNotifier : ITriggerNotifier
{
    void NotifySelfCheckReport(InstrumentTestReport report);
}
