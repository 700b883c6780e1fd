namespace Flash.Features.LowLevel.SuiteConnectionTesting.Core.Notifiers;

public interface ISuiteConnectionNotifier
{
    void NotifySuiteConnectionStatus(SuiteConnectionStatus status);
}
