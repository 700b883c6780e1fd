// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
namespace Talbetra.Common.Utility
{
    public enum LoggingLevel
    {
        Error,
        Warn,
        Info,
        Verbose,
        INFORMATION = Info
    }
}
