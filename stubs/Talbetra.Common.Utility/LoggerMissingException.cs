// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
namespace Talbetra.Common.Utility
{
    public class LoggerMissingException : TalbetraException
    {
        public LoggerMissingException(string loggerId) : base("Logger missing: " + loggerId)
        {
        }
    }
}
