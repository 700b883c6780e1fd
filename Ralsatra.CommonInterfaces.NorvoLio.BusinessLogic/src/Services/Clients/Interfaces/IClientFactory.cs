using IdentityServer4.EntityFramework.Entities;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Clients.Interfaces
{
    public interface IClientFactory
    {
        Client GenerateClient(AddableClient addableClient);

        Client CreateClientFromToken(TokenResponse tokenResponse, string clientSecret);
    }
}
