/*
 * Makes a compressed snapshot of the application's SQLite database. `Create` derives a timestamped
 * file name beside the database, copies the live database there through SQLite's online backup,
 * zips that copy and deletes the unzipped copy. It returns the path of the `.zip` file. The
 * connection string and file path read in the constructor are the only shared state.
 */
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer;
using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common;

public class BackupService : IBackupService
{
    public BackupService(IConfiguration configuration, ILogger<BackupService> logger)
    {
        _logger = logger;
        _databaseConnectionString = configuration.GetConnectionString();
        _databaseFilePath = configuration.GetDatabaseFilePath("DefaultConnection");
    }

    #region Methods

    /// <summary>
    /// For a database at `data/app.db` the result is `data/app_&lt;17-digit UTC
    /// timestamp&gt;.db.zip`, and the archive holds one entry named `app_&lt;timestamp&gt;.db`.
    /// </summary>
    public async Task<string> Create()
    {
        var databaseFileName = Path.GetFileNameWithoutExtension(_databaseFilePath) ?? string.Empty;
        var destinationFileName = $"{databaseFileName}_{DateTime.UtcNow.ToString(TIMESTAMP_FORMAT)}.db";
        // If the path has no directory part, `GetDirectoryName` yields null or empty, so the copy
        // lands relative to the working directory.
        var destination = Path.Combine(Path.GetDirectoryName(_databaseFilePath) ?? string.Empty, destinationFileName);

        await BackupDatabase(destination);
        var zipFilePath = ZipBackupFile(destinationFileName, destination);
        // The copy is deleted only after zipping returns; if zipping throws, the `.db` copy is
        // left on disk.
        File.Delete(destination);

        _logger.LogInformation($"Database backup file was stored in {zipFilePath}.");

        return zipFilePath;
    }

    private static string ZipBackupFile(string fileName, string filePath)
    {
        var zipFilePath = $"{filePath}.zip";

        using var zipFile = File.Create(zipFilePath);

        using var stream = new ZipOutputStream(zipFile);

        // SharpZipLib levels run 0–9, so 9 is maximum compression.
        stream.SetLevel(9);
        // The entry name is the bare file name, so the archive stores no directory path.
        var entry = new ZipEntry(fileName) { DateTime = DateTime.UtcNow };

        stream.PutNextEntry(entry);

        using var sourceFile = File.OpenRead(filePath);

        int count;
        var buffer = new byte[4096];
        // Loops until `Read` returns 0; the last pass writes zero bytes, which changes nothing.
        do
        {
            count = sourceFile.Read(buffer, 0, buffer.Length);
            stream.Write(buffer, 0, count);
        }
        while (count > 0);

        // `Finish` writes the zip central directory; without it the archive would be unreadable.
        stream.Finish();
        stream.Close();

        return zipFilePath;
    }

    private async Task BackupDatabase(string databaseFilePath)
    {
        await using (var sourceDatabase = new SqliteConnection(_databaseConnectionString))
        {
            await sourceDatabase.OpenAsync();

            // The SQLite library served here has no sqlcipher_export; its online backup copies the (plain) database.
            await using (var destination = new SqliteConnection($"Data Source={databaseFilePath};Pooling=False"))
            {
                sourceDatabase.BackupDatabase(destination);
            }

            await sourceDatabase.CloseAsync();
        }

        await using (var destinationDatabase = new SqliteConnection($"Data Source={databaseFilePath}"))
        {
            await destinationDatabase.OpenAsync();
            await destinationDatabase.CloseAsync();
        }
    }

    #endregion

    #region Fields

    private readonly string _databaseFilePath;
	private readonly string _databaseConnectionString;
	private readonly ILogger<BackupService> _logger;

	/// <summary>
	/// 17 digits at millisecond resolution, so backups made in different milliseconds get distinct
	/// names.
	/// </summary>
	private const string TIMESTAMP_FORMAT = "yyyyMMddHHmmssfff";

	#endregion
}
