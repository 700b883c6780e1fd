using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices.Interfaces
{
    public interface ICachedUsersCleaner
    {
        Task Start();

        Task Stop();
    }
}
