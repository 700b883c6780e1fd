/*
 * Supplies access tokens per scope, with forced refresh and removal of one scope or all of them.
 */
using System.Threading.Tasks;

namespace Flash.NorvoLio.Client.Services.Interfaces;

public interface ITokenStore
{
    void ClearTokenStore();
    Task<string> GetAccessTokenAsync(string scope, bool forceRefresh = false);
    Task<string> GetAccessTokenAsync(bool isJWTget = false);
    void RemoveTokenFromCache(string scope);
}
