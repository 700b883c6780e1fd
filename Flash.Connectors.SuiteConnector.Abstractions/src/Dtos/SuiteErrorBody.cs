/*
 * Error reply from the suite server, holding a code and an optional message, read from JSON.
 */
using Flash.Connectors.SuiteConnector.Abstractions.Converters;
using Flash.Connectors.SuiteConnector.Abstractions.Dtos.Enums;
using Newtonsoft.Json;

namespace Flash.Connectors.SuiteConnector.Abstractions.Dtos
{
    public record SuiteErrorBody
    {
        /// <summary>
        /// Defaults to UnknownError when the JSON has no code.
        /// </summary>
        [JsonConverter(typeof(SuiteErrorCodeConverter))]
        public SuiteErrorCode Code { get; set; } = SuiteErrorCode.UnknownError;

        public string? Message { get; set; }
    }
}
