/*
 * Requests tokens: the instrument call returns the raw TokenResponse, while user sign-in and
 * refresh return a TokenResult that tells denial reasons apart.
 */
using System.Threading.Tasks;
using Flash.NorvoLio.Client.Dtos;

namespace Flash.NorvoLio.Client.Services.Interfaces;

public interface ITokenEndpointClient
{
    Task<TokenResponse> GetInstrumentAccessToken(params string[] scopes);
    Task<TokenResult<TokenResponse>> GetUserAccessToken(string userName, string password, params string[] scopes);
    Task<TokenResult<TokenResponse>> RefreshAccessToken(string refreshToken, params string[] scopes);
}
