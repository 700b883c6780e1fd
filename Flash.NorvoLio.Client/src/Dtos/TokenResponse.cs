using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Flash.NorvoLio.Client.Dtos;

/// <summary>
/// OAuth token endpoint reply as the NorvoLio server sends it.
/// </summary>
[ExcludeFromCodeCoverage]
public class TokenResponse
{
    [JsonProperty("access_token")]
    public string AccessToken { get; set; }

    [JsonProperty("expires_in")]
    public int ExpiresIn { get; set; }

    [JsonProperty("token_type")]
    public string TokenType { get; set; }

    [JsonProperty("refresh_token")]
    public string RefreshToken { get; set; }

    [JsonProperty("scope")]
    public string Scope { get; set; }
}
