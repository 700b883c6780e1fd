/*
 * Reads configuration rows through an already-open SQLite connection. GetSettings returns the
 * values stored under the requested keys. GetLogRolloverPolicies maps the first
 * LogRolloverPolicies row into a view model and turns blank columns into nulls, using GetDecimal
 * and inline checks.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Data.Sqlite;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Enums;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer
{
    [ExcludeFromCodeCoverage]
    public static class SettingsHelper
    {
        /// <summary>
        /// Keys are bound as parameters named $key0, $key1 and so on, so keys "A" and "B" give the
        /// filter "Key IN ($key0,$key1)". A null key is bound as an empty string. A key with no row
        /// is simply absent from the result, and two rows with the same Key make Dictionary.Add
        /// throw.
        /// </summary>
        public static Dictionary<string, string> GetSettings(SqliteConnection connection, params string[] keys)
        {
            var settings = new Dictionary<string, string>();
            var settingsCommand = connection.CreateCommand();
            var parameterNames = new string[keys.Length];
            for (var i = 0; i < keys.Length; i++)
            {
                parameterNames[i] = "$key" + i;
                settingsCommand.Parameters.AddWithValue(parameterNames[i], keys[i] ?? string.Empty);
            }

            settingsCommand.CommandText =
                $@"
                SELECT * 
                FROM Settings
                WHERE Key IN ({string.Join(",", parameterNames)})";
            using var settingsReader = settingsCommand.ExecuteReader();
            while (settingsReader.Read())
            {
                settings.Add(settingsReader["Key"].ToString(), settingsReader["Value"].ToString());
            }

            return settings;
        }

        public static LogRolloverPolicyViewModel GetLogRolloverPolicies(SqliteConnection connection)
        {
            var logRolloverPolicyCommand = connection.CreateCommand();
            logRolloverPolicyCommand.CommandText = "SELECT * FROM LogRolloverPolicies";
            using var logRolloverPoliciesReader = logRolloverPolicyCommand.ExecuteReader();
            // Only the first row is read and returned, and an empty table gives null.
            while (logRolloverPoliciesReader.Read())
            {
                // The RolloverPolicy text must parse as a LogRolloverPolicyFlags name or value, or
                // Enum.Parse throws. AllocatedMemory is converted through double and then
                // truncated to long, so 1048576.9 becomes 1048576.
                return new()
                {
                    RolloverPolicy = System.Enum.Parse<LogRolloverPolicyFlags>(logRolloverPoliciesReader["RolloverPolicy"].ToString()),
                    PercentageThresholdOfRemoving = GetDecimal(logRolloverPoliciesReader["PercentageThresholdOfRemoving"]),
                    PercentageOfRemoving = GetDecimal(logRolloverPoliciesReader["PercentageOfRemoving"]),
                    DaysToLive = string.IsNullOrWhiteSpace(logRolloverPoliciesReader["DaysToLive"].ToString()) ? null : System.Convert.ToInt32(logRolloverPoliciesReader["DaysToLive"]),
                    AllocatedMemory = string.IsNullOrWhiteSpace(logRolloverPoliciesReader["AllocatedMemory"].ToString()) ? null : (long) System.Convert.ToDouble(logRolloverPoliciesReader["AllocatedMemory"])
                };
            }

            return null;
        }

        /// <summary>
        /// Null, DBNull (whose text is empty) and whitespace all give null; any other value must
        /// convert to decimal, or Convert.ToDecimal throws.
        /// </summary>
        private static decimal? GetDecimal(object value)
        {
            if (string.IsNullOrWhiteSpace(value?.ToString()))
            {
                return null;
            }

            return System.Convert.ToDecimal(value);
        }
    }
}
