using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.Common.Models.Interfaces
{
    public interface IFileDownloader
    {
        /// <summary>
        /// GETs the url; null when the download fails.
        /// </summary>
        Task<byte[]> DownloadFile(string url);
    }
}
