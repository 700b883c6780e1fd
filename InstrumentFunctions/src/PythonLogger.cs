/*
 * Sends script log messages either to the shared application logger or straight to log4net under a
 * custom PYTHON level, which the constructor adds to the repository's level map.
 */
namespace InstrumentFunctions
{
    using System.Reflection;
    using log4net;
    using log4net.Core;
    using log4net.Repository.Hierarchy;

    public class PythonLogger
    {
        private ILog pythonLogger;
        public PythonLogger()
        {
            pythonLogger = LogManager.GetLogger(typeof(PythonLogger));
            // The field initializer for hierarchy has already run when this body executes.
            hierarchy.LevelMap.Add(Python);
        }

        /// <summary>
        /// Value 1 is below log4net's Debug, so loggers set to Debug or higher drop these entries.
        /// </summary>
        public static readonly Level Python = new Level(1, "PYTHON");
 
        public void LogPythonMessage(string message)
        {
            InstrumentFunctions.Logging.Logger.Instance.AddLogEntry(LOG_LEVEL.PYTHON, message);
        }

        public void LogPython(string message)
        {
            pythonLogger.Logger.Log(MethodBase.GetCurrentMethod().DeclaringType, Python, message, null);
        }

        private Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();
    }
}
