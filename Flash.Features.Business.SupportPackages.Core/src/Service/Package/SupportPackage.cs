/*
 * Holds a prepared support package: its name, the directories of files to include and the commands
 * whose output is collected. The values are checked once in the constructor and are read-only
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Features.Business.SupportPackages.Core.Service.Generator;

namespace Flash.Features.Business.SupportPackages.Core.Service.Package;

internal sealed class SupportPackage
{
    public SupportPackage(
        string packageName,
        IReadOnlyCollection<SupportPackageDirectory> directories,
        IReadOnlyCollection<SupportPackageCmdExecutable> cmdExecutables)
    {
        if (String.IsNullOrWhiteSpace(packageName))
        {
            throw new ArgumentException(
                message: "Cannot be null or whitespace.",
                paramName: nameof(packageName));
        }

        PackageName = packageName;
        Directories = directories ?? throw new ArgumentNullException(nameof(directories));
        CmdExecutables = cmdExecutables ?? throw new ArgumentNullException(nameof(cmdExecutables));
    }

    public IReadOnlyCollection<SupportPackageCmdExecutable> CmdExecutables { get; }
    public IReadOnlyCollection<SupportPackageDirectory> Directories { get; }
    public string PackageName { get; }

    public bool LogsDirectoriesAreEmpty
    {
        get
        {
            // True when no logs directory has files. It is also true when the package has no logs
            // directory at all, because All over an empty sequence returns true.
            return Directories.Where(x => x.IsLogsDirectory).All(x => x.DirectoryIsEmpty);
        }
    }

    public override string ToString()
    {
        // Counts distinct entry names, so commands that share an entry name count as one file:
        // entries a, a and b give 2.
        return $"{PackageName} preparation summary: {Directories.Count} directories, " +
               $"{CmdExecutables.GroupBy(f => f.EntryName).Count()} -info.txt files.";
    }
}
