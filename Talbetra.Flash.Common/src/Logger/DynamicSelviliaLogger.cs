/*
 * Wraps one log4net logger together with the file appender the factory built for it. Messages are
 * written through the ILog. The hierarchy logger is kept for changing additivity, and the appender
 * for closing the file and reporting its path. LogText dispatches a LoggingLevel through a map to
 * the matching method.
 */
namespace Talbetra.Flash.Common.Logger
{
    using System;
    using System.Collections.Generic;

    using Talbetra.Common.Utility;
    using Talbetra.Common.Utility.Logger;

    using log4net;
    using log4net.Appender;
    using log4net.Repository.Hierarchy;

    public class DynamicSelviliaLogger : IDynamicSelviliaLogger
    {
        private readonly FileAppender _appender;

        private readonly Logger _hierarchyLogger;

        private readonly ILog _log;

        private readonly IDictionary<LoggingLevel, StringHandler> _logMap;

        public DynamicSelviliaLogger(ILog logger, Logger hierarchyLogger)
        {
            this._log = logger;
            this._hierarchyLogger = hierarchyLogger;
            // Finds the appender through the "<name>Appender" naming the factory uses.
            // RollingFileAppender derives from FileAppender, so the cast holds for both types the
            // factory builds.
            this._appender = (FileAppender)this._hierarchyLogger.GetAppender(this._log.Logger.Name + "Appender");
            this._logMap = new Dictionary<LoggingLevel, StringHandler>();
            this._logMap[LoggingLevel.Error] = this.LogError;
            this._logMap[LoggingLevel.Warn] = this.LogWarn;
            this._logMap[LoggingLevel.Info] = this.LogInfo;
            this._logMap[LoggingLevel.Verbose] = this.LogVerbose;
        }

        public void StopLoggingProcess()
        {
            this._appender.Close();
        }

        public void SetAdditivity(bool additivity)
        {
            this._hierarchyLogger.Additivity = additivity;
        }

        public void LogError(string msg)
        {
            this._log.Error(msg);
        }

        public void LogWarn(string msg)
        {
            this._log.Warn(msg);
        }

        public void LogInfo(string msg)
        {
            this._log.Info(msg);
        }

        public void LogVerbose(string msg)
        {
            this._log.Debug(msg);
        }

        public void LogException(Exception e)
        {
            this._log.Error(e.ToString());
        }

        public void LogText(LoggingLevel level, string msg)
        {
            // Only Error, Warn, Info and Verbose are mapped, and any other level throws
            // KeyNotFoundException. Verbose writes at Debug, which the factory's default level
            // filter drops.
            this._logMap[level](msg);
        }

        public string GetLogPath()
        {
            return this._appender.File;
        }
    }
}
