using System.Collections.Generic;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Clients.Interfaces
{
    public interface IClientsService
    {
        Task<IList<ClientViewModel>> GetAll();

        Task<ClientViewModel> GetById(string clientId);

        Task<AddClientResult> AddClient(AddableClient clientViewModel);

        Task AddClientSecret(UpdateableClient client);
    }
}
