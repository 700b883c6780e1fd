namespace Talbetra.Flash.Common.Logger
{
    using System;

    /// <summary>
    ///     The control software's logger, handed to services and controllers through DI.
    /// </summary>
    public interface ICSWLogger
    {
        bool IsDebugEnabled { get; }

        void LogDebug(string message);

        void LogInfo(string message);

        /// <summary>
        ///     Info line that is also written to the log read by the log analyzer.
        /// </summary>
        void LogInfoForLogAnalyzer(string message);

        void LogWarn(string message);

        void LogError(string message);

        void LogError(string message, Exception exception);

        void LogException(string message, Exception exception);
    }
}
