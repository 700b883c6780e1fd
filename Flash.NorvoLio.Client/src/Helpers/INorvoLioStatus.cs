/*
 * Tracks whether the master is healthy, lets callers set that flag and await health.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Flash.NorvoLio.Client.Helpers
{
    public interface INorvoLioStatus
    {
        Task<bool> WaitTillMasterIsHealthy(CancellationToken ct);
        bool IsMasterHealthy { get; }
        void Set(bool isMasterHealthy);
        void SetMasterConnectionStatus(bool isConnected);
    }
}
