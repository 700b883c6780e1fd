// Stand-in for IdentityServer4.EntityFramework.Stores.PersistedGrantStore: grants kept in the PersistedGrantDbContext.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Mappers;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using Microsoft.EntityFrameworkCore;

namespace IdentityServer4.EntityFramework.Stores
{
    public class PersistedGrantStore : IPersistedGrantStore
    {
        private readonly PersistedGrantDbContext _context;

        public PersistedGrantStore(PersistedGrantDbContext context)
        {
            _context = context;
        }

        public async Task StoreAsync(PersistedGrant grant)
        {
            var existing = await _context.PersistedGrants.FirstOrDefaultAsync(x => x.Key == grant.Key);
            if (existing == null)
            {
                existing = new Entities.PersistedGrant();
                grant.UpdateEntity(existing);
                _context.PersistedGrants.Add(existing);
            }
            else
            {
                grant.UpdateEntity(existing);
            }

            await _context.SaveChangesAsync();
        }

        public async Task<PersistedGrant> GetAsync(string key)
        {
            var grant = await _context.PersistedGrants.AsNoTracking().FirstOrDefaultAsync(x => x.Key == key);
            return grant.ToModel();
        }

        public async Task<IEnumerable<PersistedGrant>> GetAllAsync(string subjectId)
        {
            var grants = await _context.PersistedGrants.AsNoTracking().Where(x => x.SubjectId == subjectId).ToListAsync();
            return grants.Select(x => x.ToModel()).ToList();
        }

        public Task RemoveAsync(string key)
        {
            return Remove(_context.PersistedGrants.Where(x => x.Key == key));
        }

        public Task RemoveAllAsync(string subjectId, string clientId)
        {
            return Remove(_context.PersistedGrants.Where(x => x.SubjectId == subjectId && x.ClientId == clientId));
        }

        public Task RemoveAllAsync(string subjectId, string clientId, string type)
        {
            return Remove(_context.PersistedGrants.Where(x => x.SubjectId == subjectId && x.ClientId == clientId && x.Type == type));
        }

        private async Task Remove(IQueryable<Entities.PersistedGrant> query)
        {
            _context.PersistedGrants.RemoveRange(await query.ToListAsync());
            await _context.SaveChangesAsync();
        }
    }
}
