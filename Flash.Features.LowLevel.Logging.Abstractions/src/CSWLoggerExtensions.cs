using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.Logging.Abstractions;

/// <summary>
/// Log calls that name the class writing the line: the line is written with "[source] " before it.
/// </summary>
public static class CSWLoggerExtensions
{
    public static void LogInfo(this ICSWLogger logger, string message, string source) =>
        logger.LogInfo(WithSource(message, source));

    public static void LogInfoForLogAnalyzer(this ICSWLogger logger, string message, string source) =>
        logger.LogInfoForLogAnalyzer(WithSource(message, source));

    public static void LogWarn(this ICSWLogger logger, string message, string source) =>
        logger.LogWarn(WithSource(message, source));

    private static string WithSource(string message, string source) => $"[{source}] {message}";
}
