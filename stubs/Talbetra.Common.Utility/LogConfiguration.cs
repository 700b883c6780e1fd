// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
using System.Linq;
using log4net;
using log4net.Appender;

namespace Talbetra.Common.Utility
{
    /// <summary>
    ///     Where the static <see cref="Log" /> writes.
    /// </summary>
    public class LogConfiguration
    {
        /// <summary>
        ///     File of the first file appender configured, or null.
        /// </summary>
        public string LogFile =>
            LogManager.GetAllRepositories()
                      .SelectMany(r => r.GetAppenders())
                      .OfType<FileAppender>()
                      .Select(a => a.File)
                      .FirstOrDefault();
    }
}
