namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;

/// <summary>
/// A command notifier that can also wake the operator to look for the next task (e.g. when a module frees up).
/// </summary>
public interface ITriggerNotifier : ICommandNotifier
{
    void TriggerProcessNextTask();
}
