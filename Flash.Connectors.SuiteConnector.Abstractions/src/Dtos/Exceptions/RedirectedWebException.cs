/*
 * WebException subtype built from an optional message passed to the base.
 */
using System.Net;

namespace Flash.Connectors.SuiteConnector.Abstractions.Dtos.Exceptions
{
    public class RedirectedWebException : WebException
    {
        public RedirectedWebException(string message = "") : base(message)
        {
        }
    }
}
