using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices.Interfaces
{
    public interface IDatabaseCleaner
    {
        Task Start();

        Task Stop();

        /// <summary>
        /// Runs a clean-up now and restarts the period.
        /// </summary>
        Task Restart();
    }
}
