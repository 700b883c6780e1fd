using System.Threading;
using System.Threading.Tasks;

namespace Flash.NorvoLio.Client.Helpers
{
    /// <summary>
    /// Holds whether the master NorvoLio answers; waiters are released when it turns healthy.
    /// </summary>
    public class NorvoLioStatus : INorvoLioStatus
    {
        private readonly object _lock = new object();
        private TaskCompletionSource<bool> _healthy = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public bool IsMasterHealthy { get; private set; }

        public void Set(bool isMasterHealthy)
        {
            lock (_lock)
            {
                IsMasterHealthy = isMasterHealthy;
                if (isMasterHealthy)
                {
                    _healthy.TrySetResult(true);
                }
                else if (_healthy.Task.IsCompleted)
                {
                    _healthy = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                }
            }
        }

        public void SetMasterConnectionStatus(bool isConnected) => Set(isConnected);

        public async Task<bool> WaitTillMasterIsHealthy(CancellationToken ct)
        {
            Task<bool> healthy;
            lock (_lock)
            {
                healthy = _healthy.Task;
            }

            return await healthy.WaitAsync(ct);
        }
    }
}
