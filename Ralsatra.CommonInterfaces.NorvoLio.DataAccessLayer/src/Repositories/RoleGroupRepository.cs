/*
 * Presents role groups as model objects over IDatabaseRoleGroupRepository. Assign and unassign
 * calls pass straight through, while Add maps the model to an entity, lets the database repository
 * save it against the client, and maps the result back.
 */
using System.Threading.Tasks;
using AutoMapper;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories
{
    public class RoleGroupRepository : BaseModelRepository<RoleGroup, Entities.Models.RoleGroup, int>, IRoleGroupRepository
    {
        /// <summary>
        /// The same instance handed to the base, kept here to call the role-group-specific members.
        /// </summary>
        private readonly IDatabaseRoleGroupRepository _repository;

        public RoleGroupRepository(IDatabaseRoleGroupRepository repository, IMapper mapper) : base(repository, mapper)
        {
            _repository = repository;
        }

        public async Task UnassignRole(int roleGroupId, string roleName)
        {
            await _repository.UnassignRole(roleGroupId, roleName);
        }

        public async Task UnassignUser(int roleGroupId, string userId)
        {
            await _repository.UnassignUser(roleGroupId, userId);
        }

        public async Task AssignRole(int roleGroupId, string roleName)
        {
            await _repository.AssignRole(roleGroupId, roleName);
        }

        public async Task AssignUser(int roleGroupId, string userId)
        {
            await _repository.AssignUser(roleGroupId, userId);
        }

        public async Task<RoleGroup> Add(RoleGroup roleGroup, int clientId)
        {
            var mapped = Mapper.Map<Entities.Models.RoleGroup>(roleGroup);
            var addedRoleGroup = await _repository.Add(mapped, clientId);
            // Mapping from the returned entity rather than the input gives the caller the state of
            // the group as saved.
            return Mapper.Map<RoleGroup>(addedRoleGroup);
        }
    }
}
