using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers
{
    /// <summary>
    /// Process-wide master server state, read by filters, health checks and the requests proxy.
    /// </summary>
    public static class MasterUrlManager
    {
        private static readonly object _lock = new();
        private static MasterUrlInfo _current = new();

        public static MasterUrlInfo Get()
        {
            lock (_lock)
            {
                return new MasterUrlInfo
                {
                    Host = _current.Host,
                    HttpPortNumber = _current.HttpPortNumber,
                    HttpsPortNumber = _current.HttpsPortNumber,
                    CaThumbprint = _current.CaThumbprint,
                    IsHealthy = _current.IsHealthy
                };
            }
        }

        public static void Set(MasterUrlSetting setting, string caThumbprint)
        {
            lock (_lock)
            {
                _current = new MasterUrlInfo
                {
                    Host = setting?.Host,
                    HttpPortNumber = setting?.HttpPortNumber,
                    HttpsPortNumber = setting?.HttpsPortNumber,
                    CaThumbprint = caThumbprint,
                    IsHealthy = false
                };
            }
        }

        public static void SetStatus(bool isHealthy)
        {
            lock (_lock)
            {
                _current.IsHealthy = isHealthy;
            }
        }
    }
}
