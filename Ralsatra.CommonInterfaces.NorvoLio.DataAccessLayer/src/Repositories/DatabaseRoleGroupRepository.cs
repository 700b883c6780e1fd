/*
 * Changes role-group membership in the database by adding or removing a role or user in a group's
 * loaded collection, and creates groups linked to a client. Each method loads the tracked entities
 * it needs, edits a navigation, saves, then detaches what it touched so the shared context does
 * not hand those cached instances to later queries.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories
{
    public class DatabaseRoleGroupRepository : BaseRepository<RoleGroup, int>, IDatabaseRoleGroupRepository
    {
        public DatabaseRoleGroupRepository(ApplicationDbContext context) : base(context)
        { }

        public async Task UnassignRole(int roleGroupId, string roleName)
        {
            // Roles are included so the removal below acts on a loaded collection.
            var roleGroupEntity = await ApplicationDbContext.RoleGroups.Include(x => x.Roles).FirstOrDefaultAsync(x => x.Id == roleGroupId);
            // First throws InvalidOperationException when the group has no role with this name, so
            // nothing is saved in that case.
            var role = roleGroupEntity.Roles.First(x => x.Name == roleName);
            roleGroupEntity.Roles.Remove(role);
            await Context.SaveChangesAsync();
            // Detaching after the save stops the context from tracking these instances for later
            // calls on it.
            Context.Entry(role).State = EntityState.Detached;
            Context.Entry(roleGroupEntity).State = EntityState.Detached;
        }

        public async Task UnassignUser(int roleGroupId, string userId)
        {
            var roleGroupEntity = await ApplicationDbContext.RoleGroups.Include(x => x.Users).FirstOrDefaultAsync(x => x.Id == roleGroupId);
            // Same pattern as UnassignRole but over Users matched by id; First throws if the user
            // is not in the group.
            var user = roleGroupEntity.Users.First(x => x.Id == userId);
            roleGroupEntity.Users.Remove(user);
            await Context.SaveChangesAsync();
            Context.Entry(user).State = EntityState.Detached;
            Context.Entry(roleGroupEntity).State = EntityState.Detached;
        }

        public async Task AssignRole(int roleGroupId, string roleName)
        {
            // The role is found by name and the group is loaded with its Roles, so adding to the
            // collection is saved as a new link.
            var roleEntity = await ApplicationDbContext.Roles.FirstOrDefaultAsync(x => x.Name == roleName);
            var roleGroupEntity = await ApplicationDbContext.RoleGroups.Include(x => x.Roles).FirstOrDefaultAsync(x => x.Id == roleGroupId);
            roleGroupEntity.Roles.Add(roleEntity);
            await Context.SaveChangesAsync();
            Context.Entry(roleEntity).State = EntityState.Detached;
            Context.Entry(roleGroupEntity).State = EntityState.Detached;
        }

        public async Task AssignUser(int roleGroupId, string userId)
        {
            // Mirrors AssignRole for users, looked up by id.
            var user = await ApplicationDbContext.Users.FirstOrDefaultAsync(x => x.Id == userId);
            var roleGroupEntity = await ApplicationDbContext.RoleGroups.Include(x => x.Users).FirstOrDefaultAsync(x => x.Id == roleGroupId);
            roleGroupEntity.Users.Add(user);
            await Context.SaveChangesAsync();
            Context.Entry(user).State = EntityState.Detached;
            Context.Entry(roleGroupEntity).State = EntityState.Detached;
        }

        public async Task<RoleGroup> Add(RoleGroup roleGroup, int clientId)
        {
            // AddAsync marks the new group as Added; the client loaded next is attached through
            // the Client navigation, so one save stores the group with its client link.
            await DbSet.AddAsync(roleGroup);
            var client = await ApplicationDbContext.Clients.FirstOrDefaultAsync(x => x.Id == clientId);
            roleGroup.Client = client;
            await Context.SaveChangesAsync();
            Context.Entry(roleGroup).State = EntityState.Detached;
            Context.Entry(client).State = EntityState.Detached;
            return roleGroup;
        }

        /// <summary>
        /// Casts the base Context to reach the RoleGroups, Roles, Users and Clients sets used
        /// above.
        /// </summary>
        private ApplicationDbContext ApplicationDbContext => (ApplicationDbContext) Context;
    }
}
