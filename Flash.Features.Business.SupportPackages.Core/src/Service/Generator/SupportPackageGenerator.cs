/*
 * Writes a SupportPackage to a zip file. It first adds the listed files, passing each file that
 * has a registered transform through that transform. It then runs each command and stores the
 * output as text entries. Unreadable files are recorded as skipped instead of failing the run, and
 * command failures are written into the output. Cancellation is checked after each file and each
 * command; an OperationCanceledException thrown inside the try becomes a cancel result.
 */
using System.IO.Compression;
using Flash.Features.Business.SupportPackages.Abstractions;
using Flash.Features.Business.SupportPackages.Core.Journal;
using Flash.Features.Business.SupportPackages.Core.Obfuscation;
using Flash.Features.Business.SupportPackages.Core.Obfuscation.Provider;
using Flash.Features.Business.SupportPackages.Core.Service.Package;
using Flash.Utils.Processes;

#nullable enable
namespace Flash.Features.Business.SupportPackages.Core.Service.Generator;

internal sealed class SupportPackageGenerator(IFileObfuscatorProvider fileObfuscatorProvider, IJournalLogConverter journalLogConverter) : ISupportPackageGenerator
{
    private const string JOURNAL_COMMAND = "journalctl";

    public SupportPackageGenerationResult Generate(SupportPackage supportPackage, string targetZipFilePath, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(supportPackage);

        if (String.IsNullOrWhiteSpace(targetZipFilePath))
        {
            throw new ArgumentException(@"Value cannot be null or whitespace.", nameof(targetZipFilePath));
        }

        try
        {
            List<string> skippedFilesPaths = new List<string>();

            // FileMode.Create replaces any existing file at the target path. The archive is
            // disposed before the file stream, on return or throw, and that disposal writes the
            // zip's central directory.
            using var zipStream = new FileStream(targetZipFilePath, FileMode.Create);
            using var archive = new ZipArchive(zipStream, ZipArchiveMode.Create);

            ProcessDirectories(supportPackage, archive, skippedFilesPaths, cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();

            ProcessCmdExecutables(supportPackage, archive, cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();

            var supportPackageGenerationResult = SupportPackageGenerationResult.SuccessResponse(supportPackage.PackageName, supportPackage.LogsDirectoriesAreEmpty, targetZipFilePath, skippedFilesPaths);
            return supportPackageGenerationResult;
        }
        catch (OperationCanceledException)
        {
            return SupportPackageGenerationResult.CancelResponse();
        }
    }


    //------------------------------------------------

    private void ProcessCmdExecutables(SupportPackage supportPackage, ZipArchive zipArchive, CancellationToken cancellationToken)
    {
        // Grouping by entry name sends every command aimed at the same archive file into one
        // entry. In Create mode only one entry stream can be open at a time, and a second entry
        // with the same name would be a duplicate rather than an append.
        var cmdExecutablesByEntryGroup = supportPackage.CmdExecutables.GroupBy(c => c.EntryName);

        foreach (var commandGroup in cmdExecutablesByEntryGroup)
        {
            var entryName = commandGroup.Key;
            var zipArchiveEntry = zipArchive.CreateEntry(entryName);
            using var zipStream = zipArchiveEntry.Open();
            using var streamWriter = new StreamWriter(zipStream);

            foreach (var cmdToCall in commandGroup)
            {
                streamWriter.WriteLine(cmdToCall.ToString());
                try
                {
                    // Each piece of output passed to the callback is written straight into the
                    // entry. journalctl lines go through the timestamp rewrite. Other lines get a
                    // trailing space and an extra newline, so they appear separated by blank
                    // lines.
                    var exitCode = ProcessUtility.RunProcess(cmdToCall.Command, cmdToCall.Arguments, output =>
                    {
                        if (cmdToCall.Command == JOURNAL_COMMAND)
                        {
                            streamWriter.WriteLine(journalLogConverter.ModifyTimestampFormat(cmdToCall.Arguments, output) ?? "");
                        }
                        else
                        {
                            streamWriter.WriteLine(output + @" " + Environment.NewLine);
                        }
                    });

                    // A non-zero exit code, including one from timeout stopping a command, is
                    // noted in the text, and the next command still runs.
                    if (exitCode is not 0)
                    {
                        streamWriter.WriteLine($@"Unable to execute. Process exit with code: {exitCode} {Environment.NewLine}");
                    }
                }
                catch (Exception exception)
                {
                    streamWriter.WriteLine($@"Unable to execute. Process exit with exception: {exception.Message} {Environment.NewLine}");
                }

                // Cancellation is checked only after a command finishes, so a running command is
                // not interrupted.
                cancellationToken.ThrowIfCancellationRequested();
            }
        }
    }

    /// <summary>
    /// For each file, a transform is looked up by its source path. When one is found, the file is
    /// read as text and rewritten; otherwise its bytes are copied. A file that cannot be opened
    /// goes to skippedFilesPaths, and the loop moves on.
    /// </summary>
    private void ProcessDirectories(SupportPackage supportPackage, ZipArchive zipArchive, ICollection<string> skippedFilesPaths, CancellationToken cancellationToken)
    {
        foreach (var supportPackageDirectory in supportPackage.Directories)
        {
            if (supportPackageDirectory.DirectoryIsEmpty)
            {
                // The trailing slash makes the entry a folder marker, so an empty source directory
                // still shows up in the archive.
                zipArchive.CreateEntry($"{supportPackageDirectory.DirectoryName}/");
                continue;
            }

            foreach (var supportPackageFile in supportPackageDirectory.Files)
            {
                var filesObfuscator = fileObfuscatorProvider.GetFileObfuscator(supportPackageFile.FilePath);

                bool isFileOk;
                if (filesObfuscator is not null)
                {
                    isFileOk = TryAddFileWithObfuscation(zipArchive, supportPackageFile, filesObfuscator);
                }
                else
                {
                    isFileOk = TryAddFile(zipArchive, supportPackageFile);
                }

                if (!isFileOk)
                {
                    skippedFilesPaths.Add(supportPackageFile.FilePath);
                }

                cancellationToken.ThrowIfCancellationRequested();
            }
        }
    }

    /// <summary>
    /// Keeps an out-of-range file time from aborting the entry by falling back to the earliest time
    /// a ZIP entry can hold.
    /// </summary>
    private static void SafeSetLastWriteTime(ZipArchiveEntry entry, DateTime timestamp)
    {
        try
        {
            entry.LastWriteTime = timestamp;
        }
        catch (ArgumentOutOfRangeException)
        {
            // ZIP entries can not represent dates before January 1, 1980
            entry.LastWriteTime = new DateTime(1980, 1, 1);
        }
    }

    private static bool TryAddFile(ZipArchive archive, SupportPackageFile file)
    {
        // The source is opened before the entry is created, so a file that cannot be opened leaves
        // no empty entry behind.
        using var sourceFile = file.TryOpenRead();
        
        if (sourceFile is null)
        {
            return false;
        }
        
        var entry = archive.CreateEntry(file.ZipEntryPath);
        SafeSetLastWriteTime(entry, File.GetLastWriteTime(file.FilePath));
        using var destination = entry.Open();

        sourceFile.CopyTo(destination);
        return true;
    }

    /// <summary>
    /// Reads the whole file as text and stores the transformed text as UTF-8. A read failure
    /// returns false before any entry is created.
    /// </summary>
    private static bool TryAddFileWithObfuscation(ZipArchive archive, SupportPackageFile file, IFileObfuscator fileObfuscator)
    {
        var lastModificationDateTime = File.GetLastWriteTime(file.FilePath);

        var fileContent = file.TryReadContent();
        if (fileContent is null)
        {
            return false;    
        }
        
        var entry = archive.CreateEntry(file.ZipEntryPath);
        SafeSetLastWriteTime(entry, lastModificationDateTime);

        var fileSourceContent = fileObfuscator.Obfuscate(fileContent);

        using var source = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(fileSourceContent));
        using var destination = entry.Open();

        source.CopyTo(destination);
        return true;
    }
    
}
