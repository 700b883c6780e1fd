/*
 * Holds what the shared HTTP client returns: the status, flags and raw text, plus a typed Content
 * in the generic subclass.
 */
using System.Net;

namespace Flash.Connectors.SuiteConnector.Core.Client;

internal class CommonHttpResponse
{
    public bool IsAcceptVersion { get; set; }
    public bool IsSuccessStatusCode { get; set; }
    public HttpStatusCode StatusCode { get; set; }
    public string RawContent { get; set; }
}

internal class CommonHttpResponse<T> : CommonHttpResponse
{
    public T Content { get; set; }
}
