/*
 * Reads, sets and clears the service's master address; clearing can also run only when needed.
 */
using System.Threading.Tasks;
using Flash.NorvoLio.Client.Dtos;

namespace Flash.NorvoLio.Client.Services.Interfaces;

public interface IMasterUrlService
{
    Task<bool> ClearMasterUrl();
    Task<GetMasterUrlResponse> GetMasterUrl();
    Task<bool> SetMasterUrl(SetMasterUrlRequest setMasterUrlRequest);
    Task ClearMasterUrlIfNeededAsync();
}
