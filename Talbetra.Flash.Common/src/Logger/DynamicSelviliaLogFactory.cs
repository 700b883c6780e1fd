/*
 * Builds a separate log4net repository from a property source and hands out loggers bound to it.
 * The constructor reads a comma-separated "Loggers" list, falling back to "root" when it is empty.
 * For each entry it parses that logger's own property as key=value settings through LogParameter,
 * has AppenderFactory build and activate a file appender, and attaches the appender to the
 * matching logger. GetLogger reads the repository built in the constructor and pairs an ILog with
 * its hierarchy logger.
 */
namespace Talbetra.Flash.Common.Logger
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using Talbetra.Common.Utility;
    using Talbetra.Common.Utility.Logger;

    using log4net;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Filter;
    using log4net.Layout;
    using log4net.Repository;
    using log4net.Repository.Hierarchy;

    public class DynamicSelviliaLogFactory : ISelviliaLogFactory
    {
        private readonly AppenderFactory appenderFactory;
        /// <summary>
        /// Created in GetHierarchy under a random GUID name, so each factory's loggers and
        /// appenders stay apart from log4net's default repository and from other factories.
        /// </summary>
        private Hierarchy hierarchy;

        public DynamicSelviliaLogFactory(PropertySource configProp)
        {
            this.appenderFactory = new AppenderFactory();

            // Names are not trimmed: "root, Audit" yields " Audit", and that exact text is used
            // both as the property key and as the logger name.
            var loggers = configProp.GetValue("Loggers", string.Empty);
            if (string.IsNullOrEmpty(loggers))
                loggers = "root";

            IList<string> loggerList = new List<string>(loggers.Split(','));

            this.GetHierarchy();

            foreach (var loggerID in loggerList)
            {
                // A logger with no property of its own gets an empty string, so all of its
                // settings fall back to the defaults in AppenderFactory.
                var loggerConfig = configProp.GetValue(loggerID, string.Empty);
                var logParameter = new LogParameter(loggerConfig);

                var appender = this.appenderFactory.CreateAppender(loggerID, logParameter);

                // The as-cast binds to GetLogger only: "root" maps to the repository root, and any
                // other id yields a named logger, or null if that is not a hierarchy Logger.
                var logger = loggerID.Equals("root") ? hierarchy.Root : this.hierarchy.GetLogger(loggerID) as log4net.Repository.Hierarchy.Logger;

                if (logger == null)
                {
                    continue;
                }

                logger.AddAppender(appender);

                // Additivity is only read when root is also configured. For example, "root,Audit"
                // with no Additivity key sets Audit to false, so Audit's events stay out of root's
                // file, while "Audit" alone leaves log4net's default.
                if (!loggerID.Equals("root") && loggerList.Contains("root"))
                    logger.Additivity = logParameter.GetBool("Additivity", false);
            }

            this.hierarchy.Configured = true;
            this.hierarchy.RaiseConfigurationChanged(new EventArgs());
        }

        public ISelviliaLogger GetLogger()
        {
            return this.GetLogger("root");
        }

        /// <summary>
        /// Fetches the same logger twice: as a hierarchy Logger for additivity and appender access,
        /// and as an ILog for writing. Any failure, including a null id, surfaces as
        /// LoggerMissingException.
        /// </summary>
        public ISelviliaLogger GetLogger(string id)
        {
            try
            {
                var logger = id.Equals("root") ? this.hierarchy.Root : this.hierarchy.GetLogger(id) as Logger;
                var log = LogManager.GetLogger(this.hierarchy.Name, id);
                return new DynamicSelviliaLogger(log, logger);
            }
            catch (Exception)
            {
                throw new LoggerMissingException(id);
            }
        }

        private void GetHierarchy()
        {
            var repository = Guid.NewGuid().ToString();
            this.hierarchy = (Hierarchy)LogManager.CreateRepository(repository);
        }

        private class LogParameter
        {
            private readonly IDictionary<string, Level> levelMap = new Dictionary<string, Level>()
            {
                { "off", Level.Off }, 
                { "debug", Level.Debug }, 
                { "info", Level.Info }, 
                { "warn", Level.Warn }, 
                { "error", Level.Error }, 
                { "fatal", Level.Fatal }, 
                { "all", Level.All }
            };

            private readonly IDictionary<string, string> logParameters = new Dictionary<string, string>();

            public LogParameter(string config)
            {
                // Entries split on ';' or newline, then on '='. For example,
                // "File=a.txt;RollingMode=Date" gives file→a.txt and rollingmode→Date. Entries
                // lacking a key or a value are dropped, text after a second '=' is lost, and a
                // repeated key makes Add throw.
                foreach (var logParam in config.Split(';', '\n'))
                {
                    var value = logParam.Split('=');
                    if (value.Length > 1 && !string.IsNullOrEmpty(value[0].Trim()) && !string.IsNullOrEmpty(value[1].Trim()))
                    {
                        this.logParameters.Add(value[0].ToLower().Trim(), value[1].Trim());
                    }
                }
            }

            public string GetString(string key, string defaultValue)
            {
                key = key.ToLower().Trim();
                return this.logParameters.ContainsKey(key) ? this.logParameters[key] : defaultValue;
            }

            public bool GetBool(string key, bool defaultValue)
            {
                key = key.ToLower().Trim();
                // bool.Parse accepts only true or false, in any case, and throws on other text;
                // int.Parse below likewise throws on non-numbers.
                return this.logParameters.ContainsKey(key) ? bool.Parse(this.logParameters[key]) : defaultValue;
            }

            public int GetInt(string key, int defaultValue)
            {
                key = key.ToLower().Trim();
                return this.logParameters.ContainsKey(key) ? int.Parse(this.logParameters[key]) : defaultValue;
            }

            public Level GetLevel(string key, Level defaultValue)
            {
                key = key.ToLower().Trim();

                if (!this.logParameters.ContainsKey(key))
                    return defaultValue;

                // The value is lower-cased before lookup, so "Warn" works, but a name missing from
                // levelMap throws KeyNotFoundException.
                return this.levelMap[this.logParameters[key].ToLower()];
            }
        }

        private class AppenderFactory
        {
            /// <summary>
            /// The type is compared case-sensitively against full log4net type names. With no
            /// appenderType key a RollingFileAppender is built, and any other value throws.
            /// </summary>
            public IAppender CreateAppender(string loggerID, LogParameter logParameter)
            {
                switch (logParameter.GetString("appenderType", "log4net.Appender.RollingFileAppender"))
                {
                    case "log4net.Appender.RollingFileAppender":
                        return this.CreateRollingFileAppender(loggerID, logParameter);
                    case "log4net.Appender.FileAppender":
                        return this.CreateFileAppender(loggerID, logParameter);
                    default:
                        throw new NotImplementedException("This type of appender is not implemented on SelviliaLogFactory yet.");
                }
            }

            private IAppender CreateRollingFileAppender(string loggerID, LogParameter logParameter)
            {
                // Defaults are LogFiles/<id>.txt with size rolling at 10MB. AppendToFile is fixed
                // to false, so each activation starts the file anew. RollingMode must match a
                // RollingMode member name exactly, or Enum.Parse throws.
                var appender = new RollingFileAppender()
                                   {
                                       Name = loggerID + "Appender",
                                       File = logParameter.GetString("File", Path.Combine("LogFiles", loggerID + ".txt")),
                                       AppendToFile = false,
                                       RollingStyle =
                                           (RollingFileAppender.RollingMode)
                                           Enum.Parse(
                                               typeof(RollingFileAppender.RollingMode),
                                               logParameter.GetString("RollingMode", "Size")),
                                       PreserveLogFileNameExtension = true,
                                       DatePattern = logParameter.GetString("DatePattern", ".yyyyMMdd"),
                                       MaximumFileSize = logParameter.GetString("MaximumFileSize", "10MB"),
                                       MaxSizeRollBackups = logParameter.GetInt("MaxSizeRollBackups", -1),
                                       StaticLogFileName = true,
                                       Layout =
                                           new PatternLayout(
                                           logParameter.GetString("PatternLayout", "%date,%level,%thread: %message%newline")),
                                       Threshold = logParameter.GetLevel("Threshold", Level.All),
                                       CountDirection = logParameter.GetInt("CountDirection", 1)
                                   };

            // Threshold defaults to All, so this filter does the narrowing: by default only Info
            // through Fatal pass, and Debug is dropped unless LevelMin is lowered.
            appender.AddFilter(
                new LevelRangeFilter()
                {
                    AcceptOnMatch = true, 
                    LevelMin = logParameter.GetLevel("LevelMin", Level.Info), 
                    LevelMax = logParameter.GetLevel("LevelMax", Level.Fatal)
                });
            // Needed after the properties are set; log4net applies them and opens the file here.
            appender.ActivateOptions();

            return appender;            
            }

            private IAppender CreateFileAppender(string loggerID, LogParameter logParameter)
            {
                // Unlike the rolling appender, this one appends to an existing file unless
                // appendToFile=false is given. Name, file, layout, threshold and level filter
                // follow the same defaults.
                var appender = new FileAppender()
                                   {
                                       Name = loggerID + "Appender",
                                       File =
                                           logParameter.GetString(
                                               "File", Path.Combine("LogFiles", loggerID + ".txt")),
                                       AppendToFile = logParameter.GetBool("appendToFile", true),
                                       Layout =
                                           new
                                           PatternLayout(
                                           logParameter.GetString("PatternLayout", "%date,%level,%thread: %message%newline")),
                                       Threshold = logParameter.GetLevel("Threshold", Level.All)
                                   };

                appender.AddFilter(
                    new LevelRangeFilter()
                        {
                            AcceptOnMatch = true,
                            LevelMin = logParameter.GetLevel("LevelMin", Level.Info),
                            LevelMax = logParameter.GetLevel("LevelMax", Level.Fatal)
                        });

                appender.ActivateOptions();

                return appender;
            }
        }
    }
}
