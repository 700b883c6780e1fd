/*
 * Routes the application's logging calls to the static Log facade through one shared DefaultLogger
 * instance. Plain messages pass straight through, and the formatted overloads build the text with
 * string.Format first. The method-tracing helpers write "START - name" and "END - name" lines at
 * information level, reading the method name from the call stack when none is given. The prefix
 * helpers join a prefix and a message with a comma.
 */
using System;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Filter;
using log4net.Repository.Hierarchy;
using log4net.Core;
using System.Diagnostics;
using Talbetra.Common.Utility;
using Talbetra.Common.Utility.Logger;

namespace Talbetra.Flash.Common.Logger
{
    public class DefaultLogger :ISelviliaLogger
    {
        private static bool _initialized = false;
        private static DefaultLogger _instance;

        /// <summary>
        /// Created on the first read and reused afterwards, so every caller shares one instance and
        /// one LoggerName.
        /// </summary>
        public static DefaultLogger Instance
        {
            get
            {
                if (_instance == null) _instance = new DefaultLogger();
                return _instance;
            }
        }

        /// <summary>
        /// GetLoggerName returns this value and SetLoggerName replaces it; it starts with this
        /// default.
        /// </summary>
        public string LoggerName = "Talbetra.Common.Utility.Log";

        /// <summary>
        /// The constructor is private, so Instance is how callers obtain a logger. The static
        /// _initialized flag means Initialize does its work at most once per process.
        /// </summary>
        private DefaultLogger() 
        {
            if (_initialized) return;
            else Initialize();   
        }

        public void LogText(LoggingLevel level, string msg)
        {
            Log.LogText(level, msg);
        }

        public void LogException(System.Exception exception)
        {
            Log.LogException(exception);
        }

        public void SetAdditivity(bool additivity)
        {
        }

        public string GetLogPath()
        {
            return Log.Configuration.LogFile;
        }

        public void LogWarn(string msg)
        {
            Log.LogWarning(msg);
        }

        public void LogInfo(string message)
        {
            Log.LogInfo(message);
        }

        public void LogVerbose(string message)
        {
            Log.LogVerbose(message);
        }

        public void LogError(string message)
        {
            Log.LogError(message);
        }

        public void SetLoggerName(string loggerName)
        {
            LoggerName = loggerName;
        }

        public string GetLoggerName()
        {
            return LoggerName;
        }

        /// <summary>
        /// Only sets the flag, so calling it again does nothing.
        /// </summary>
        public void Initialize()
        {
            if (!(_initialized))
            {
                _initialized = true;
            }
        }

        public void LogException(System.Exception ex, string fullMethodName)
        {
            Log.LogException(ex);
        }

        /// <summary>
        /// string.Format throws FormatException if message names a placeholder index beyond args,
        /// and any literal braces in message must be doubled.
        /// </summary>
        public void LogInfo(string message, params object[] args)
        {
            Log.LogInfo(string.Format(message, args));
        }

        public void LogVerbose(string message, params object[] args)
        {
            Log.LogVerbose(string.Format(message, args));
        }

        public void LogWarning(string message, params object[] args)
        {
            Log.LogWarning(string.Format(message, args));
        }

        public void LogWarning(string message)
        {
            Log.LogWarning(message);
        }

        public void LogError(string message, params object[] args)
        {
            Log.LogError(message, args);
        }

        public void LogMethodStart(string methodName)
        {
            LogInfo("START - {0}", methodName);
        }

        public void LogMethodStart()
        {
            LogInfo("START - {0}", GetMethodName());
        }

        public void LogMethodWithInfo(string info)
        {
            LogInfo("{0}(): {1}", GetMethodName(), info);
        }

        /// <summary>
        /// For example, ("Load", "count", 3) logs "END - Load. Returning with count:3".
        /// </summary>
        public void LogMethodReturningWithResult(string methodName, string resultName, object resulValue)
        {
            LogInfo("END - {0}. Returning with {1}:{2}", methodName, resultName, resulValue);
        }

        public void LogMethodReturningWithResult(string resultName, object resultValue)
        {
            LogInfo("END - {0}. Returning with {1}:{2}", GetMethodName(), resultName, resultValue);
        }

        public void LogMethodEnds(string methodName)
        {
            LogInfo("END - {0}", methodName);
        }

        public void LogMethodEnds()
        {
            LogInfo("END - {0}", GetMethodName());
        }

        /// <summary>
        /// Joins the prefix and message with a comma and a space, so ("Init", "done") becomes
        /// "Init, done". It is written at the given level, which defaults to information.
        /// </summary>
        public void LogPrefix(string prefix, string message, LoggingLevel level = LoggingLevel.INFORMATION)
        {
            Log.LogText(level, string.Format("{0}, {1}", prefix, message));
        }

        public void DebugPrefix(string prefix, string message)
        {
            Log.LogVerbose(string.Format("{0}, {1}", prefix, message));
        }

        public void WarnPrefix(string prefix, string message)
        {
            Log.LogWarning(string.Format("{0}, {1}", prefix, message));
        }

        /// <summary>
        /// Writes the error line before the exception, so the context appears ahead of the
        /// exception entry in the log.
        /// </summary>
        public void ErrorPrefix(string prefix, System.Exception ex, string message)
        {
            Log.LogError(string.Format("{0}, {1}", prefix, message));
            Log.LogException(ex);
        }

        /// <summary>
        /// The frame index is fixed. StackTrace(1) skips this method, frame 0 is the public helper
        /// that called it, and index 1, the helper's caller, is the one read. The helpers must therefore call this method
        /// directly, because any extra layer between them shifts which method name is reported.
        /// </summary>
        private string GetMethodName()
        {
            var trace = new StackTrace(1);
            return trace.GetFrame(1).GetMethod().Name;
        }
    }
}
