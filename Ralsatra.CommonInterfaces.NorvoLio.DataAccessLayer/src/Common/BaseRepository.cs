/*
 * Adds writes to the read-only repository: each method saves at once through the shared context
 * and, where it returns objects, detaches them afterwards so the context keeps no tracked copies
 * between calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common
{
    public class BaseRepository<TEntity, TKey> : BaseReadonlyRepository<TEntity, TKey>, IRepository<TEntity, TKey>
        where TEntity : class
    {
        public BaseRepository(DbContext context) 
            : base(context)
        {
        }

        public async Task<TEntity> Add(TEntity entity)
        {
            // The entry wraps this same instance, so it sees the Added state AddAsync sets and can
            // detach it after the save, by which time generated keys are filled in.
            var entry = this.Context.Entry<TEntity>(entity);
            await this.DbSet.AddAsync(entity);

            await this.Context.SaveChangesAsync();
            
            entry.State = EntityState.Detached;

            return entity;
        }

        public async Task<IList<TEntity>> AddRange(IList<TEntity> entities)
        {
            await this.DbSet.AddRangeAsync(entities);
            await this.Context.SaveChangesAsync();

            foreach (var entity in entities)
            {
                this.Context.Entry(entity).State = EntityState.Detached;
            }

            return entities;
        }

        public async Task<TEntity> Update(TEntity entity)
        {
            // Attach starts tracking the caller's instance; marking the whole entry Modified makes
            // the save write every column, not only changed ones.
            this.Context.Attach(entity).CurrentValues.SetValues(entity);
            var entry = this.Context.Entry(entity);

            entry.State = EntityState.Modified;

            await this.Context.SaveChangesAsync();
            
            entry.State = EntityState.Detached;

            return entity;
        }

        public async Task Remove(TKey id)
        {
            // GetById returns a detached instance, which Remove then attaches in the Deleted
            // state.
            var entity = await this.GetById(id);

            this.DbSet.Remove(entity);
            await this.Context.SaveChangesAsync();
        }

        public async Task RemoveRange(IList<TEntity> entities)
        {
            this.DbSet.RemoveRange(entities);
            await this.Context.SaveChangesAsync();
        }
    }
}
