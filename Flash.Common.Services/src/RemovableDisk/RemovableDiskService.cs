using System;
using System.IO;
using System.Linq;
using Flash.Common.Services.RemovableDisk.Abstractions;
using Flash.Utils.Processes;
using Talbetra.Flash.Common.Linux;
using Flash.Utils.Processes;
using Talbetra.Flash.Common.Logger;

namespace Flash.Common.Services.RemovableDisk;

/// <summary>
/// Removable disks are the drives mounted under /media (<see cref="DiskUtility"/>); the first is the primary one.
/// </summary>
internal sealed class RemovableDiskService : IRemovableDiskService
{
    private readonly ICSWLogger _logger;

    public RemovableDiskService(ICSWLogger logger)
    {
        _logger = logger;
    }

    public DriveInfo GetPrimaryRemovableDisk() => DiskUtility.GetRemovableDisks().FirstOrDefault(d => d.IsReady);

    public bool IsRemovableDiskPresent() => GetPrimaryRemovableDisk() != null;

    public long GetPrimaryRemovableFreeDiskSpace() => GetDiskOrThrow().AvailableFreeSpace;

    public string GetPrimaryRemovableDiskRootDirectory() => GetDiskOrThrow().RootDirectory.FullName;

    public void SafelySyncDisk()
    {
        var exitCode = ProcessUtility.RunProcess("sync", string.Empty, out _);
        if (exitCode != 0)
            _logger.LogWarn($"sync returned {exitCode}.");
    }

    public void SafelyRemovePrimaryRemovableDisk()
    {
        var disk = GetDiskOrThrow();
        _logger.LogInfo($"Safely removing disk {disk.Name}.");
        DiskUtility.SafelyRemoveDisk(disk);
    }

    private DriveInfo GetDiskOrThrow() =>
        GetPrimaryRemovableDisk() ?? throw new InvalidOperationException("No removable disk found.");
}
