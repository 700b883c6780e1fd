/*
 * Registers the repository implementations and builds the SQLite connection string for the default
 * database. Before returning that string, GetConnectionString checks whether the existing database
 * file opens with a password. It tries the built-in password first and then one read through the
 * password file. If either opens it, the database is exported with sqlcipher_export into a "_temp"
 * file, which then replaces the original, and a used password file is deleted.
 * IsValidConnectionString tests each candidate by trying to open a connection with it.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Ralsatra.CommonInterfaces.Common.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer
{
    [ExcludeFromCodeCoverage]
    public static class NorvoLioDataAccessLayerConfigurator
    {
        /// <summary>
        /// Both repositories are transient, but every instance still shares the static semaphore from
        /// BaseRepository.
        /// </summary>
        public static void AddNorvoLioDataAccessLayer(this IServiceCollection services)
        {
            services.AddTransient<IRepository, Repository>();
            services.AddTransient<IIdentityRepository, IdentityRepository>();
        }

        /// <summary>
        /// Every path returns the same connection string, built without a password, so the export
        /// changes only the file on disk. A missing file or no working password returns at once and
        /// leaves the disk untouched.
        /// </summary>
        public static string GetConnectionString(this IConfiguration configuration)
        {
            var connectionString = configuration.GetSqliteConnectionString(nameof(ConnectionStringSection.DefaultConnection));
            var filePath = configuration.GetDatabaseFilePath(nameof(ConnectionStringSection.DefaultConnection));
            if (!File.Exists(filePath))
            {
                return connectionString;
            }

            var (password, oldFilePath) = GetPassword(configuration);
            if (string.IsNullOrWhiteSpace(password))
            {
                return connectionString;
            }

            // For example, "app.db" is exported to "app.db_temp" next to it.
            var tempFilePath = filePath + "_temp";
            using var connection = new SqliteConnection(configuration.GetSqliteConnectionString(nameof(ConnectionStringSection.DefaultConnection), password));
            connection.Open();
            // The attach and detach run outside the transaction; the export runs inside a
            // serializable transaction on the connection opened with the password.
            var attachCommand = connection.CreateCommand();
            attachCommand.CommandText = $"ATTACH DATABASE 'file:{tempFilePath}' AS tempDb KEY '';";
            attachCommand.ExecuteNonQuery();
            using (var transaction = connection.BeginTransaction(System.Data.IsolationLevel.Serializable))
            {
                var command = connection.CreateCommand();
                command.CommandText =
                    "SELECT sqlcipher_export('tempDb');";
                command.ExecuteNonQuery();
                transaction.Commit();
                var detachCommand = connection.CreateCommand();
                detachCommand.CommandText = "DETACH DATABASE tempDb;";
                detachCommand.ExecuteNonQuery();
                connection.Close();
            }

            // The exported file must open with a plain "Data Source" string before the original is
            // deleted; if that open throws, the original file and any password file stay in place.
            using (var tempConnection = new SqliteConnection($"Data Source={tempFilePath}"))
            {
                tempConnection.Open();
                tempConnection.Close();
                File.Delete(filePath);
                // This is set only when the password came from the password file, so after the
                // built-in password no extra file is deleted.
                if (!string.IsNullOrWhiteSpace(oldFilePath))
                {
                    File.Delete(oldFilePath);
                }

                File.Move(tempFilePath, filePath);
                return connectionString;
            }
        }

        private static (string password, string filePath) GetPassword(IConfiguration configuration)
        {
            var mainPassword = "<default-database-password>";
            if(IsValidConnectionString(configuration.GetSqliteConnectionString(nameof(ConnectionStringSection.DefaultConnection), mainPassword)))
            {
                return (mainPassword, null);
            }

            var passwordFilePath = configuration["ConnectionStrings:PasswordFile"];
            if (File.Exists(passwordFilePath))
            {
                var passwordFileName = nameof(ConnectionStringSection.PasswordFile);
                mainPassword = configuration.GetDatabasePassword(passwordFileName, 15);
                if (IsValidConnectionString(configuration.GetSqliteConnectionString(nameof(ConnectionStringSection.DefaultConnection), mainPassword)))
                {
                    // The password file path is returned with the password so GetConnectionString
                    // can delete that file after a successful export.
                    return (mainPassword, passwordFilePath);
                }
            }

            // When neither candidate opens the database, both values are null and
            // GetConnectionString skips the export.
            return (null, null);
        }

        /// <summary>
        /// Any exception while constructing or opening the connection counts as failure, and the
        /// connection is closed and disposed before the method returns.
        /// </summary>
        private static bool IsValidConnectionString(string connectionString)
        {
            SqliteConnection conn = null;
            try
            {
                conn = new SqliteConnection(connectionString);
                conn.Open();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                conn?.Close();
                conn?.Dispose();
            }
        }
    }
}
