namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces
{
    public interface IForwardedTokenResponseProcessor : IForwardedResponseProcessor
    {
    }
}
