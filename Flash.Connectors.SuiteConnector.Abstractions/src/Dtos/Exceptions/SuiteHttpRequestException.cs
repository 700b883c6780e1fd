/*
 * HttpRequestException that also carries the parsed suite error body, set once in the constructor
 * and read-only afterwards.
 */
using System.Net.Http;

namespace Flash.Connectors.SuiteConnector.Abstractions.Dtos.Exceptions
{
    public class SuiteHttpRequestException : HttpRequestException
    {
        public SuiteHttpRequestException(string message, Exception innerException, SuiteErrorBody errorBody) : base(message, innerException, (innerException as HttpRequestException)?.StatusCode)
        {
            ErrorBody = errorBody;
        }

        public SuiteErrorBody ErrorBody { get; }
    }
}
