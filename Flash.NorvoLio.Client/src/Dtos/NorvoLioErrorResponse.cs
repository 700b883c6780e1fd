/*
 * Error body returned by the service; JsonProperty maps JSON keys such as valid, error,
 * error_description and lockedUntil onto differently named properties, and any field stays null
 * when its key is absent.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos;

[ExcludeFromCodeCoverage]
public class NorvoLioErrorResponse
{
    [JsonProperty("valid")]
    public bool? IsCertificateValid { get; set; }
    public int StatusCode { get; set; }
    public object?[]? Data { get; set; }
    [JsonProperty("error_description")]
    public string? ErrorDescription { get; set; }
    [JsonProperty("error")]
    public string? ErrorType { get; set; }
    [JsonProperty("lockedUntil")]
    public string? LockedUntil { get; set; }
    public string? Message { get; set; }
}
