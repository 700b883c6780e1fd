/*
 * Declares asynchronous processing of a forwarded HTTP response message that yields a bool result.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces
{
    public interface IForwardedResponseDispatcher
    {
        Task<bool> ProcessResponse(HttpResponseMessage response);
    }
}
