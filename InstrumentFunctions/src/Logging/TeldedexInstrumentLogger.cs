using System;
using log4net;

namespace InstrumentFunctions.Logging
{


    /// <summary>
    /// Instrument logger that writes through log4net.
    /// </summary>
    internal class TeldedexInstrumentLogger : IInstrumentLogger
    {
        /// <summary>
        /// The logger
        /// </summary>
        private ILog m_logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TeldedexInstrumentLogger"/> class.
        /// </summary>
        public TeldedexInstrumentLogger()
        {
            m_logger = log4net.LogManager.GetLogger(typeof(InstrumentFunctions.Logging.TeldedexInstrumentLogger));
        }


        /// <summary>
        /// Logs an error message.
        /// </summary>
        /// <param name="message">text contents of error messages</param>
        public void LogError(string message)
        {
            this.m_logger.Error(message);
        }

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="message">text contents of warn messages</param>
        public void LogWarn(string message)
        {
            this.m_logger.Warn(message);
        }

        /// <summary>
        /// Logs an info message.
        /// </summary>
        /// <param name="message">text contents of info messages</param>
        public void LogInfo(string message)
        {
            this.m_logger.Info(message);
        }

        /// <summary>
        /// Logs a verbose message.
        /// </summary>
        /// <param name="message">text contents of verbose messages</param>
        public void LogVerbose(string message)
        {
            this.m_logger.Debug(message);
        }

        /// <summary>
        /// Logs an Exception.
        /// </summary>
        /// <param name="e">The exception.</param>
        public void LogException(Exception e)
        {
            this.m_logger.Fatal(e);
        }
    }
}
