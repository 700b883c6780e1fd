/*
 * Wraps a service HTTP reply: the base type holds only the status, and the generic form adds the
 * parsed payload or the error body.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace Flash.NorvoLio.Client.Dtos;

[ExcludeFromCodeCoverage]
public class NorvoLioApiResponse<T>: NorvoLioApiResponse
{
    public NorvoLioErrorResponse? Error { get; set; }
    public T? Data { get; set; }
}

public class NorvoLioApiResponse
{
    public bool IsSuccessStatusCode { get; set; }
    public HttpStatusCode StatusCode { get; set; }
}
