using System.Net.Http;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.Common.Models.Interfaces
{
    /// <summary>
    /// Where the requests proxy forwards to (null or empty: serve locally) and what it does with a forwarded response.
    /// </summary>
    public interface IRequestsProxyTarget
    {
        string GetTargetUrl();

        Task ProcessResponse(HttpResponseMessage response);
    }
}
