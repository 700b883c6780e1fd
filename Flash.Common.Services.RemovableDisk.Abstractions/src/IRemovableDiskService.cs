using System.IO;

namespace Flash.Common.Services.RemovableDisk.Abstractions;

/// <summary>
/// The removable disk (USB drive) mounted under /media.
/// </summary>
public interface IRemovableDiskService
{
    /// <returns>The first removable disk, or null when none is mounted.</returns>
    DriveInfo GetPrimaryRemovableDisk();

    bool IsRemovableDiskPresent();

    long GetPrimaryRemovableFreeDiskSpace();

    string GetPrimaryRemovableDiskRootDirectory();

    /// <summary>Flushes pending writes to the disk.</summary>
    void SafelySyncDisk();

    /// <summary>Syncs, unmounts and powers off the primary removable disk.</summary>
    /// <exception cref="System.InvalidOperationException">when no disk is present or a step fails.</exception>
    void SafelyRemovePrimaryRemovableDisk();
}
