/*
 * Provides the configuration entry point for this sink. It validates the logger configuration and
 * connection string, builds a SQLCipherSink with the batching settings, and registers it with
 * Serilog under the given minimum level or level switch.
 */
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Events;
using System;

namespace Ralsatra.CI.Serilog.Sinks.SQLCipher
{
    /// <summary>
    /// Adds the WriteTo.SQLCipher() extension method to <see cref="LoggerConfiguration"/>.
    /// </summary>
    public static class LoggerSinkConfigurationExtensions
    {
        /// <summary>
        /// Adds an encrypted sqlite sink to the Serilog logger configuration.
        /// </summary>
        public static LoggerConfiguration SQLCipher(this LoggerSinkConfiguration loggerConfiguration,
            string connectionString,
            string tableName = "Logs",
            int batchSize = 500,
            int writeInterval = 1000,
            string? additionalColumn = null,
            LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose,
            LoggingLevelSwitch? levelSwitch = null)
        {
            // Each rejection is written to SelfLog before throwing, so it also shows in Serilog's
            // diagnostic output.
            if (loggerConfiguration == null)
            {
                SelfLog.WriteLine("Logger configuration is null");
                throw new ArgumentNullException(nameof(loggerConfiguration));
            }
            // An empty string is rejected too, and is still reported as ArgumentNullException.
            if (string.IsNullOrEmpty(connectionString))
            {
                SelfLog.WriteLine("Invalid connection string");
                throw new ArgumentNullException(nameof(connectionString));
            }
            try
            {
                // Constructing the sink starts its timer and background writer immediately.
                var sink = new SQLCipherSink(connectionString, tableName, batchSize, writeInterval, additionalColumn);
                return loggerConfiguration.Sink(sink, restrictedToMinimumLevel, levelSwitch);
            }
            catch(Exception ex)
            {
                // Construction errors are logged, then rethrown with `throw;` so the original
                // stack trace is kept.
                SelfLog.WriteLine(ex.Message);
                throw;
            }
        }
    }
}
