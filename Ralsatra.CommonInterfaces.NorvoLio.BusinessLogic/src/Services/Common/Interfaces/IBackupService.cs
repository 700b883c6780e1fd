using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces
{
    public interface IBackupService
    {
        /// <summary>
        /// Zips a copy of the database; returns the zip's path.
        /// </summary>
        Task<string> Create();
    }
}
