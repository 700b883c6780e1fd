/*
 * Declares asynchronous processing of a forwarded HTTP response together with an HTTP request
 * message.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces
{
    public interface IForwardedResponseProcessor
    {
        Task Process(HttpResponseMessage response, HttpRequestMessage request);
    }
}
