namespace Flash.Features.Business.Maintenance.Common;

/// <summary>
/// Sends the progress of a maintenance command to the UI under a topic.
/// </summary>
public interface IMaintenanceCommandNotifier
{
    void ReportMaintenanceProgress<T>(string topic, T progress);
}
