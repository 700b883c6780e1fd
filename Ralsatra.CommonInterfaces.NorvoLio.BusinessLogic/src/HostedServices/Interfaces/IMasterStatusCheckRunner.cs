using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices.Interfaces
{
    public interface IMasterStatusCheckRunner
    {
        Task Start();

        Task Stop();
    }
}
