/*
 * Entity-level store for NorvoLioRole keyed by string; its Add takes an AddableRole DTO with a
 * client id and returns the Models.Models.Role model, not the entity.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces
{
    public interface IDatabaseRoleRepository : IRepository<NorvoLioRole, string>
    {
        Task<IList<string>> GetRoleUsers(string roleId);
        Task<Models.Models.Role> Add(AddableRole roleData, int clientId);
    }
}
