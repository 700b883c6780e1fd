namespace Flash.Common.Services.Rebooting.Abstractions;

public interface IRebootingService
{
    /// <summary>Stops the control software so that its service manager starts it again.</summary>
    void RestartSoftware();
}
