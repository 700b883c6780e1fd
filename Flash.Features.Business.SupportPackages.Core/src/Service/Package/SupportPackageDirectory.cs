/*
 * Groups the files for one directory of a support package and marks whether it holds logs, which
 * SupportPackage.LogsDirectoriesAreEmpty checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Features.Business.SupportPackages.Core.Service.Generator;

namespace Flash.Features.Business.SupportPackages.Core.Service.Package;

internal sealed class SupportPackageDirectory
{
    public SupportPackageDirectory(
        string directoryName,
        bool isLogsDirectory,
        IEnumerable<SupportPackageFile> files)
    {
        if (files == null)
        {
            throw new ArgumentNullException(nameof(files));
        }

        DirectoryName = directoryName ?? throw new ArgumentNullException(nameof(directoryName));
        IsLogsDirectory = isLogsDirectory;
        // Copies the sequence into a list once, so a lazy enumerable is evaluated here and later
        // changes to its source do not alter Files.
        Files = files.ToList();
    }

    public bool IsLogsDirectory { get; }
    public IReadOnlyList<SupportPackageFile> Files { get; }
    public string DirectoryName { get; }
    public bool DirectoryIsEmpty => Files.Count == 0;

    public override string ToString()
    {
        return $"{DirectoryName} ({Files.Count})";
    }
}
