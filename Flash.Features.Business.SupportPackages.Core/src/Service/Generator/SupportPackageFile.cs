/*
 * Describes one file for a support package: its path on disk and its entry path inside the zip.
 * Both read helpers turn any failure into null, so callers can skip unreadable files.
 */
using System;
using System.IO;

namespace Flash.Features.Business.SupportPackages.Core.Service.Generator;

using JetBrains.Annotations;

[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
internal sealed class SupportPackageFile
{
    /// <summary>
    /// FilePath rejects whitespace-only text, but ZipEntryPath rejects only null or empty, so an
    /// entry path made of spaces is accepted.
    /// </summary>
    public SupportPackageFile(string filePath, string zipEntryPath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw new ArgumentException(
                message: "Cannot be null or whitespace.",
                paramName: nameof(filePath));
        }

        if (string.IsNullOrEmpty(zipEntryPath))
        {
            throw new ArgumentException(
                message: "Cannot be null or empty.",
                paramName: nameof(zipEntryPath));
        }

        FilePath = filePath;
        ZipEntryPath = zipEntryPath;
    }

    public string FilePath { get; }

    public string ZipEntryPath { get; }

    public override string ToString()
    {
        return FilePath;
    }

    public FileStream? TryOpenRead()
    {
        try
        {
            // FileShare.ReadWrite lets the file open while another process is still writing it.
            // The caller owns the returned stream and must dispose it.
            return new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }
        catch
        {
            return null;
        }
    }

    public string? TryReadContent()
    {
        try
        {
            return File.ReadAllText(FilePath);
        }
        catch
        {
            return null;
        }
    }
}
