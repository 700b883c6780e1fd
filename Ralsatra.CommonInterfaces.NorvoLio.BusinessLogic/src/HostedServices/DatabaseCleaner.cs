using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ralsatra.CommonInterfaces.Common.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Enums;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices
{
    /// <summary>
    /// Log rollover on table Logs as the stored policy says: Time deletes rows older than DaysToLive;
    /// Memory deletes the oldest PercentageOfRemoving of the rows once the database file exceeds
    /// PercentageThresholdOfRemoving of AllocatedMemory (auto_vacuum=FULL gives the space back).
    /// </summary>
    public class DatabaseCleaner : PeriodicRunner, IDatabaseCleaner
    {
        private const string TIMESTAMP_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffffffZ";
        private readonly string _connectionString;
        private readonly string _databaseFilePath;
        private readonly HostedServiceSettings _settings;

        public DatabaseCleaner(IConfiguration configuration, IOptions<HostedServiceSettings> settings, ILogger<HostedServiceBase> logger)
            : base(logger)
        {
            _settings = settings.Value;
            _connectionString = configuration.GetSqliteConnectionString(nameof(ConnectionStringSection.DefaultConnection));
            _databaseFilePath = configuration.GetDatabaseFilePath(nameof(ConnectionStringSection.DefaultConnection));
        }

        protected override string ServiceName => "database cleaner";

        protected override int IntervalInSeconds => _settings.DatabaseCleaner;

        public async Task Restart()
        {
            await Stop();
            await Start();
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            var policy = LogRolloverPolicyManager.GetViewModel();
            if (policy == null)
            {
                return;
            }

            await using var connection = new SqliteConnection(_connectionString);
            await connection.OpenAsync(cancellationToken);
            if (!await LogsTableExists(connection))
            {
                return;
            }

            if ((policy.RolloverPolicy & LogRolloverPolicyFlags.Time) != 0 && policy.DaysToLive.HasValue)
            {
                await using var command = connection.CreateCommand();
                command.CommandText = "DELETE FROM Logs WHERE Timestamp < $cutoff";
                command.Parameters.AddWithValue("$cutoff", DateTime.UtcNow.AddDays(-policy.DaysToLive.Value).ToString(TIMESTAMP_FORMAT));
                var deleted = await command.ExecuteNonQueryAsync(cancellationToken);
                Logger.LogInformation($"Log rollover removed {deleted} logs older than {policy.DaysToLive} days");
            }

            if ((policy.RolloverPolicy & LogRolloverPolicyFlags.Memory) != 0 && policy.AllocatedMemory.HasValue
                && policy.PercentageThresholdOfRemoving.HasValue && policy.PercentageOfRemoving.HasValue
                && File.Exists(_databaseFilePath)
                && new FileInfo(_databaseFilePath).Length > policy.PercentageThresholdOfRemoving.Value * policy.AllocatedMemory.Value)
            {
                await using var count = connection.CreateCommand();
                count.CommandText = "SELECT COUNT(*) FROM Logs";
                var total = Convert.ToInt64(await count.ExecuteScalarAsync(cancellationToken));

                await using var command = connection.CreateCommand();
                command.CommandText = "DELETE FROM Logs WHERE id IN (SELECT id FROM Logs ORDER BY id LIMIT $count)";
                command.Parameters.AddWithValue("$count", (long)Math.Ceiling(total * policy.PercentageOfRemoving.Value));
                var deleted = await command.ExecuteNonQueryAsync(cancellationToken);
                Logger.LogInformation($"Log rollover removed {deleted} oldest logs, the database exceeded its threshold");
            }
        }

        private static async Task<bool> LogsTableExists(SqliteConnection connection)
        {
            await using var command = connection.CreateCommand();
            command.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = 'Logs'";
            return Convert.ToInt64(await command.ExecuteScalarAsync()) > 0;
        }
    }
}
