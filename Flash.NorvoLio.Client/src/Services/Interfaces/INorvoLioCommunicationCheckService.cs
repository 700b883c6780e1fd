/*
 * Reports the connection status to the service and whether a given host and port present a
 * certificate.
 */
using System.Threading;
using System.Threading.Tasks;
using Flash.DataModel.Norvolio.Enums;

namespace Flash.NorvoLio.Client.Services.Interfaces;

public interface INorvoLioCommunicationCheckService
{
    Task<ServiceConnectionStatus> CheckCommunicationAsync();
    Task<bool> IsCertificateAvailableAtHostAsync(string host, int port, CancellationToken ct);
}
