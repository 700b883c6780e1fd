/*
 * Adds roles for a client and lists the user ids holding a role, working directly on the
 * application context; Add maps the incoming data to an entity and maps the saved entity back to a
 * Role model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories
{
    public class DatabaseRoleRepository : BaseRepository<NorvoLioRole, string>, IDatabaseRoleRepository
    {
        private readonly IMapper _mapper;

        public DatabaseRoleRepository(ApplicationDbContext context, IMapper mapper) : base(context)
        {
            _mapper = mapper;
        }

        public async Task<Role> Add(AddableRole roleData, int clientId)
        {
            var entity = _mapper.Map<NorvoLioRole>(roleData);
            // The client id is set after mapping, so it replaces any client value the mapping
            // produced.
            entity.ClientId = clientId;
            var addedEntityEntry = ApplicationDbContext.Roles.Add(entity);
            await ApplicationDbContext.SaveChangesAsync();
            // Only the foreign key was set, so the Client navigation is loaded explicitly before
            // mapping to Role.
            await ApplicationDbContext.Entry(addedEntityEntry.Entity).Reference(p => p.Client).LoadAsync();
            return _mapper.Map<Role>(addedEntityEntry.Entity);
        }

        public async Task<IList<string>> GetRoleUsers(string roleId)
        {
            // Reads the user-role join rows for this role; the list is empty when no user holds
            // it.
            return await ApplicationDbContext.UserRoles
                .Where(ur => ur.RoleId == roleId)
                .Select(ur => ur.UserId)
                .ToListAsync();
        }

        private ApplicationDbContext ApplicationDbContext => (ApplicationDbContext)Context;
    }
}
