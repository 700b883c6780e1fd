using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos;

/// <summary>
/// Why a token request was refused: the OAuth error and its description.
/// </summary>
[ExcludeFromCodeCoverage]
public class IdentityError
{
    public string? Error { get; set; }
    public string? ErrorDescription { get; set; }
}
