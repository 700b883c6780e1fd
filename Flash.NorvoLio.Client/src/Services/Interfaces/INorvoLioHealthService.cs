/*
 * Fetches the service's health report as a HealthResponse.
 */
using Flash.NorvoLio.Client.Dtos.HealthStatus;
using System.Threading.Tasks;

namespace Flash.NorvoLio.Client.Services.Interfaces;

public interface INorvoLioHealthService
{
    Task<HealthResponse> GetAsync();
}
