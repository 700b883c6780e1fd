namespace Flash.Features.Business.DataBackup.Abstractions;

public interface IBackupService
{
    /// <summary>Restores, at start, the settings files whose backup remains but whose file is missing.</summary>
    void Restore();
}
