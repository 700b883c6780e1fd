// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
using System;
using log4net;

namespace Talbetra.Common.Utility
{
    /// <summary>
    ///     Static logging through the log4net logger "Talbetra.Common.Utility.Log".
    /// </summary>
    public static class Log
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Log).Assembly, "Talbetra.Common.Utility.Log");

        public static LogConfiguration Configuration { get; } = new LogConfiguration();

        public static void LogText(LoggingLevel level, string message)
        {
            switch (level)
            {
                case LoggingLevel.Error:
                    _log.Error(message);
                    break;
                case LoggingLevel.Warn:
                    _log.Warn(message);
                    break;
                case LoggingLevel.Verbose:
                    _log.Debug(message);
                    break;
                default:
                    _log.Info(message);
                    break;
            }
        }

        public static void LogException(Exception exception) => _log.Error(exception.Message, exception);

        public static void LogException(string message, Exception exception) => _log.Error(message, exception);

        public static void LogInfo(string message) => _log.Info(message);

        public static void LogInfo(string format, params object[] args) => _log.Info(string.Format(format, args));

        public static void LogVerbose(string message) => _log.Debug(message);

        public static void LogWarning(string message) => _log.Warn(message);

        public static void LogError(string message) => _log.Error(message);

        public static void LogError(string message, Exception exception) => _log.Error(message, exception);

        public static void LogError(string format, params object[] args) => _log.Error(string.Format(format, args));
    }
}
