using System;
using log4net;
using log4net.Appender;

namespace InstrumentFunctions.Logging
{
    using System;
    using System.Collections.Concurrent;

    /// <summary>
    /// Queues log entries and passes them to the underlying logger on a background thread.
    /// </summary>
    internal class Logger : IInstrumentLogger
    {
        /// <summary>
        /// Timestamp format used for LogViewer
        /// </summary>
        private const string TIMESTAMP_FORMAT = "HH:mm:ss.fff";

        /// <summary>
        /// Singleton logger instance.
        /// </summary>
        private static Logger m_instance;
        private static readonly object m_instanceLock = new object();
        /// <summary>
        /// Indicate if the list of log entries has reached its upper border.
        /// </summary>
        private bool m_bListLogQueueFull = false;

        public bool m_LogItemThreadActive = false;
        public System.Threading.Thread m_LogItemThread = null;
        public BlockingCollection<Action> m_ListLogEntries = new BlockingCollection<Action>();

        private IInstrumentLogger m_logger;
        private PythonLogger pythonLogger = new PythonLogger();


        /// <summary>
        /// Initializes a new instance of the <see cref="Logger"/> class.
        /// </summary>
        private Logger(IInstrumentLogger logger)
        {
            m_logger = logger;
            m_LogItemThreadActive = true;
        }

        /// <summary>
        /// Gets the instance of this class.
        /// </summary>
        /// <value>The singleton instance.</value>
        public static Logger Instance
        {
            get
            {
                if (m_instance == null)
                {
                    lock (m_instanceLock)
                    {
                        if (m_instance == null)
                        {
                            m_instance = new Logger(new TeldedexInstrumentLogger());
                        }
                    }
                }
                return m_instance;
            }
            private set { m_instance = value; }
        }

        /// <summary>
        /// Sets the instance.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public static void SetInstance(IInstrumentLogger logger)
        {
            if (logger as Logger != null) return;

            if (Instance != null)
            {
                Instance.m_logger.LogInfo("End this Logger");
                Instance.m_logger = logger;
            }
            else
            {
                Instance = new Logger(logger);
            }
        }

        /// <summary>
        /// Background-Thread that takes the queued log entries and executes them.
        /// </summary>
        public void Log2DiskThread()
        {
            while (m_LogItemThreadActive)
            {
                Action logMsg = m_ListLogEntries.Take();
                if (logMsg != null)
                {
                    logMsg();
                }
            }
        }

        /// <summary>
        /// Gets the log string.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>The message prefixed with the current time.</returns>
        public string GetLogString(string message)
        {
            try
            {
                return DateTime.Now.ToString(TIMESTAMP_FORMAT) + " " + message;
            }
            catch (Exception e)
            {
                m_logger.LogException(e);
                return DateTime.Now.ToString(TIMESTAMP_FORMAT) + " " + message;
            }
        }

        /// <summary>
        /// Adds a log entry to the queue.
        /// WARNING: If a new log-level is added, the appropriate case for it has to be added to this method.
        /// </summary>
        /// <param name="LogLevel">The LOG_LEVEL</param>
        /// <param name="text">The text.</param>
        /// <exception cref="System.NotImplementedException">No valid log level !!!</exception>
        public void AddLogEntry(LOG_LEVEL LogLevel, string text)
        {
            // Skip the entry, if list of log entries is full.
            if (m_bListLogQueueFull)
            {
                // Set log-full-flag back to false, if the lists length sinks below 900 entries
                if (m_ListLogEntries.Count < 900)
                {
                    m_bListLogQueueFull = false;
                    m_ListLogEntries.Add(() => m_logger.LogError(GetLogString("Re-Enabling log entries after reaching lower queue length !")));
                }
                else
                {
                    return;
                }
            }

            // Set log-full-flag, if the list reaches it's max length.
            if (m_ListLogEntries.Count > 20000)
            {
                m_bListLogQueueFull = true;
                m_logger.LogError(GetLogString("List of log entries reached upper maximum, skipping additional log entries !"));
                return;
            }

            //add new log-entry to the list the log-thread writes to the disk
            switch (LogLevel)
            {
                case LOG_LEVEL.INFO:
                    {
                        m_ListLogEntries.Add(() => m_logger.LogInfo(text));
                        break;
                    }
                case LOG_LEVEL.DEBUG:
                    {
                        m_ListLogEntries.Add(() => m_logger.LogVerbose(text));
                        break;
                    }
                case LOG_LEVEL.WARNING:
                    {
                        m_ListLogEntries.Add(() => m_logger.LogWarn(text));
                        break;
                    }
                case LOG_LEVEL.ERROR:
                    {
                        m_ListLogEntries.Add(() => m_logger.LogError(text));
                        break;
                    }
                case LOG_LEVEL.PYTHON:
                    {
                        m_ListLogEntries.Add(() => pythonLogger.LogPython(text));
                        break;
                    }
                default:
                    {
                        m_ListLogEntries.Add(() => m_logger.LogError("No valid log level !!!"));
                        throw new NotImplementedException();
                    }
            }
        }

        /// <summary>
        /// Logs an error message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void LogError(string message)
        {
            this.AddLogEntry(LOG_LEVEL.ERROR, GetLogString(message));
        }

        /// <summary>
        /// Logs an Exception.
        /// </summary>
        /// <param name="e">The e.</param>
        public void LogException(Exception e)
        {
            m_logger.LogException(e);
        }

        /// <summary>
        /// Logs an info message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void LogInfo(string message)
        {
            this.AddLogEntry(LOG_LEVEL.INFO, GetLogString(message));
        }

        /// <summary>
        /// Logs a verbose message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void LogVerbose(string message)
        {
            this.AddLogEntry(LOG_LEVEL.DEBUG, GetLogString(message));
        }

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void LogWarn(string message)
        {
            this.AddLogEntry(LOG_LEVEL.WARNING, GetLogString(message));
        }
    }
}
