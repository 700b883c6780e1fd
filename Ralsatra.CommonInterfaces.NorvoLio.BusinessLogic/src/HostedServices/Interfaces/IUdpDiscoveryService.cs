using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices.Interfaces
{
    public interface IUdpDiscoveryService
    {
        Task Start();

        Task Stop();
    }
}
