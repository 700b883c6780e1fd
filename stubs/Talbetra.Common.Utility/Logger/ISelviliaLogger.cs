// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
using System;

namespace Talbetra.Common.Utility.Logger
{
    public interface ISelviliaLogger
    {
        void LogText(LoggingLevel level, string message);

        void LogException(Exception exception);

        void LogError(string message);

        void LogWarn(string message);

        void LogInfo(string message);

        void LogVerbose(string message);

        void SetAdditivity(bool additivity);

        string GetLogPath();
    }
}
