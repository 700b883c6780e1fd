namespace Talbetra.Flash.Common.Logger
{
    using System;

    using log4net;

    /// <summary>
    ///     <see cref="ICSWLogger" /> writing through log4net.
    /// </summary>
    public class CSWLogger : ICSWLogger
    {
        public const string LogAnalyzerLoggerName = "LogAnalyzer";

        private readonly ILog _log;

        private readonly ILog _logAnalyzerLog;

        public CSWLogger(ILog log)
        {
            _log = log;
            _logAnalyzerLog = LogManager.GetLogger(log.Logger.Repository.Name, LogAnalyzerLoggerName);
        }

        public bool IsDebugEnabled => _log.IsDebugEnabled;

        public void LogDebug(string message)
        {
            _log.Debug(message);
        }

        public void LogInfo(string message)
        {
            _log.Info(message);
        }

        public void LogInfoForLogAnalyzer(string message)
        {
            _log.Info(message);
            _logAnalyzerLog.Info(message);
        }

        public void LogWarn(string message)
        {
            _log.Warn(message);
        }

        public void LogError(string message)
        {
            _log.Error(message);
        }

        public void LogError(string message, Exception exception)
        {
            _log.Error(message, exception);
        }

        public void LogException(string message, Exception exception)
        {
            _log.Error(message, exception);
        }
    }
}
