// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
using log4net.Appender;

namespace Talbetra.Common.Utility
{
    /// <summary>
    ///     Rolling file appender the program's own appenders derive from.
    /// </summary>
    public class LogRollingFileAppender : RollingFileAppender
    {
    }
}
