using System;
using System.IO;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;

namespace Ralsatra.CommonInterfaces.Common.Extensions
{
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// The SQLite connection string of ConnectionStrings:{name}, its file made absolute (relative to the
        /// application folder) and its folder created; with the password when one is given.
        /// </summary>
        public static string GetSqliteConnectionString(this IConfiguration configuration, string name, string password = null)
        {
            var builder = new SqliteConnectionStringBuilder(configuration.GetConnectionString(name))
            {
                DataSource = configuration.GetDatabaseFilePath(name)
            };

            if (!string.IsNullOrEmpty(password))
            {
                builder.Password = password;
            }

            return builder.ToString();
        }

        public static string GetDatabaseFilePath(this IConfiguration configuration, string name)
        {
            var dataSource = new SqliteConnectionStringBuilder(configuration.GetConnectionString(name)).DataSource;
            var path = Path.IsPathRooted(dataSource) ? dataSource : Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, dataSource));
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            return path;
        }

        /// <summary>
        /// The first <paramref name="length"/> characters of the file named by ConnectionStrings:{passwordFileKey}.
        /// </summary>
        public static string GetDatabasePassword(this IConfiguration configuration, string passwordFileKey, int length)
        {
            var file = configuration.GetConnectionString(passwordFileKey);
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return null;
            }

            var text = File.ReadAllText(file).Trim();
            return text.Length > length ? text.Substring(0, length) : text;
        }
    }
}
