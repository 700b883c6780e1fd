/*
 * Sends self-check reports on and refuses every other notification. A report is wrapped in event
 * args and published on the shared Redbus event bus singleton. The task-state and next-task
 * members of the interface throw InvalidOperationException whenever they are called.
 */
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions.Bus;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;
using Redbus.Events;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Commands
{
    public sealed class InstrumentTestNotifier : IInstrumentTestNotifier
    {
        public void NotifyTaskStateChange(DataModel.Tasks.TaskBase task)
        {
            throw new InvalidOperationException("Do not needed in instrument tests.");
        }

        public void TriggerProcessNextTask()
        {
            throw new InvalidOperationException("Do not needed in instrument tests.");
        }

        public void NotifySelfCheckReport(InstrumentTestReport report)
        {
            // Publishing goes through the static bus instance, not through an injected message
            // bus.
            RedbusMessageBus.Instance.EventBus.Publish(new PayloadEvent<InstrumentTestReportEventArgs>(new InstrumentTestReportEventArgs(report)));
        }
    }
}
