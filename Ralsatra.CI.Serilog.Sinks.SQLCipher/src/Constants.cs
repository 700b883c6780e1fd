/*
 * Collects the shared string constants: field names such as timestamp, level, exception,
 * properties and correlation id, plus one date-time format pattern.
 */
namespace Ralsatra.CI.Serilog.Sinks.SQLCipher
{
    internal class Constants
    {
        public const string TIMESTAMP = "timestamp";
        public const string LEVEL = "level";
        public const string EXCEPTION = "exception";
        public const string RENDERED_MESSAGE = "renderedMessage";
        public const string PROPERTIES = "properties";
        public const string INSTRUMENT = "instrument";
        public const string ADDITIONAL_COLUMN = "additionalColumn";
        public const string ELAPSED = "elapsed";
        /// <summary>
        /// Custom .NET date format that writes seven fractional-second digits.
        /// </summary>
        public const string DATE_TIME_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffffffZ";
        public const string CORRELATION_ID = "correlationId";
    }
}
