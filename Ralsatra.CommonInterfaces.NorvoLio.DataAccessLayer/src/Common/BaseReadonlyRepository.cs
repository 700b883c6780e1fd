/*
 * Reads entities of one type from an Entity Framework Core context and returns them untracked, so
 * later writes through the subclass can attach the same objects without key clashes. The filtered
 * Get composes one query and runs it once.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common
{
    public class BaseReadonlyRepository<TEntity, TKey> : IReadonlyRepository<TEntity, TKey> where TEntity : class
    {
        /// <summary>
        /// Shared with BaseRepository, whose saves commit everything this context tracks.
        /// </summary>
        protected readonly DbContext Context;
        protected readonly DbSet<TEntity> DbSet;

        public BaseReadonlyRepository(DbContext context)
        {
            this.Context = context;
            this.DbSet = context.Set<TEntity>();
        }

        public async Task<TEntity> GetById(TKey id)
        {
            // FindAsync can return an instance the context already tracks; detaching it lets
            // Update or Remove attach an object with this key later. The result is null when no
            // row matches.
            var entity = await this.DbSet.FindAsync(id);
            if (entity != null)
            {
                this.Context.Entry(entity).State = EntityState.Detached;
            }

            return entity;
        }

        public async Task<IList<TEntity>> Get(
            Expression<Func<TEntity, bool>> predicate = null,
            int skip = 0,
            int take = int.MaxValue,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include = null)
        {
            // Steps run as filter, include, sort, skip, take: skip 20 and take 10 give items 21 to
            // 30 of the sorted set, while a skip of zero or less and the default take add nothing
            // to the query.
            IQueryable<TEntity> query = this.DbSet
                .AsNoTracking();

            if (predicate != null)
            {
                query = query.Where(predicate);
            }

            if (include != null)
            {
                query = include(query);
            }

            if (orderBy != null)
            {
                query = orderBy(query);
            }

            if (skip > 0)
            {
                query = query.Skip(skip);
            }

            if (take != int.MaxValue)
            {
                query = query.Take(take);
            }

            return await query.ToListAsync();
        }

        public async Task<IList<TEntity>> Get()
        {
            return await this.DbSet
                .AsNoTracking()
                .ToListAsync();
        }
    }
}
