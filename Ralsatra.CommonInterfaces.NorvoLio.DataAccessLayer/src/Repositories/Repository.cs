/*
 * Generic data access over one ApplicationDbContext. Reads build a query through GetQuery, which
 * is untracked by default and takes an optional include and filter, then either project it to a
 * model through the mapper's configuration or return entities. Writes add, attach or remove
 * entities, save, and then detach what they saved. Every public method that touches the database
 * waits on the inherited semaphore and releases it in a finally block, so one failed query cannot
 * leave it held. The Add and Update overloads that take a model first map the model and then
 * delegate to the entity overloads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories
{
    [ExcludeFromCodeCoverage]
    public class Repository : BaseRepository, IRepository
    {
        /// <summary>
        /// The repository owns this context: Dispose disposes it, so the repository must not be
        /// used after disposal.
        /// </summary>
        private readonly ApplicationDbContext _context;
        /// <summary>
        /// Makes a second Dispose call a no-op.
        /// </summary>
        private bool _disposed;

        public Repository(ApplicationDbContext context, IMapper mapper)
            : base(mapper)
        {
            _context = context;
        }

        /// <summary>
        /// FromSqlInterpolated sends each interpolated value as a database parameter instead of
        /// splicing it into the SQL text. The query must return the columns of TEntity so that
        /// ProjectTo can compose the model projection on top of it.
        /// </summary>
        public async Task<IList<TModel>> GetExecutedSql<TModel, TEntity>(FormattableString query)
            where TModel : class
            where TEntity : class
        {
            await DbSemaphore.WaitAsync();

            try
            {
                return await _context.Set<TEntity>()
                    .FromSqlInterpolated(query)
                    .ProjectTo<TModel>(Mapper.ConfigurationProvider)
                    .ToListAsync();
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the first projected match, or null when nothing matches. With no predicate and
        /// no ordering, it returns whichever row the database yields first.
        /// </summary>
        public async Task<TModel> Get<TModel, TEntity>(Expression<Func<TEntity, bool>> predicate = null)
            where TModel : class
            where TEntity : class
        {
            await DbSemaphore.WaitAsync();

            try
            {
                return await GetQuery(predicate)
                    .ProjectTo<TModel>(Mapper.ConfigurationProvider)
                    .FirstOrDefaultAsync();
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        public async Task<IList<TModel>> GetList<TModel, TEntity>(Expression<Func<TEntity, bool>> predicate = null)
            where TModel : class
            where TEntity : class
        {
            await DbSemaphore.WaitAsync();

            try
            {
                return await GetQuery(predicate)
                    .ProjectTo<TModel>(Mapper.ConfigurationProvider)
                    .ToListAsync();
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Pass trackChanges as true to keep the returned entity in the context; otherwise it comes
        /// back detached.
        /// </summary>
        public async Task<TEntity> GetEntity<TEntity>(Expression<Func<TEntity, bool>> predicate = null, bool trackChanges = false)
            where TEntity : class
        {
            await DbSemaphore.WaitAsync();

            try
            {
                return await GetQuery(predicate, trackChanges)
                    .FirstOrDefaultAsync();
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Always untracked. The include callback is applied before the predicate.
        /// </summary>
        public async Task<IList<TEntity>> GetEntities<TEntity>(Expression<Func<TEntity, bool>> predicate = null,
            Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include = null)
            where TEntity : class
        {
            await DbSemaphore.WaitAsync();

            try
            {
                return await GetQuery(predicate, include: include)
                    .ToListAsync();
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// With a null predicate, this is true whenever the table has any row.
        /// </summary>
        public async Task<bool> Exists<TEntity>(Expression<Func<TEntity, bool>> predicate = null)
            where TEntity : class
        {
            await DbSemaphore.WaitAsync();

            try
            {
                return await GetQuery(predicate)
                    .AnyAsync();
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        public async Task<TEntity> Add<TEntity, TModel>(TModel model, string userId, string clientId = null)
            where TEntity : class
            where TModel : class
        {
            // Mapping runs before the lock is taken; only the save is serialized.
            var entity = Mapper.Map<TEntity>(model);

            return await Add(entity, userId, clientId);
        }

        public async Task<TEntity> Add<TEntity>(TEntity entity, string userId, string clientId = null)
            where TEntity : class
        {
            await DbSemaphore.WaitAsync();

            try
            {
                // The entry is taken first, so the same instance can be detached after the save.
                var entry = _context.Entry(entity);

                await _context.Set<TEntity>().AddAsync(entity);
                
                await _context.SaveChangesAsync(userId, clientId);

                // Detaching after the save keeps the context from holding the instance. A later
                // Update can then attach it without clashing with a tracked copy that has the same
                // key. If the save throws, this step is skipped and the entity stays tracked as
                // Added.
                entry.State = EntityState.Detached;

                return entity;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        public async Task<TEntity> Update<TEntity>(TEntity entity, string userId, string clientId = null)
            where TEntity : class
        {
            await DbSemaphore.WaitAsync();

            try
            {
                // Attach adds the entity as Unchanged. It throws if another instance with the same
                // key is already tracked, which the no-tracking reads and post-save detaches
                // avoid.
                _context.Attach(entity).CurrentValues.SetValues(entity);

                var entry = _context.Entry(entity);

                // Marking the whole entry Modified makes the save write every column, not only the
                // changed ones.
                entry.State = EntityState.Modified;

                await _context.SaveChangesAsync(userId, clientId);

                entry.State = EntityState.Detached;

                return entity;
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        public async Task<TEntity> Update<TEntity, TModel>(TEntity entity, TModel model, string userId, string clientId = null)
            where TEntity : class
            where TModel : class
        {
            // Map copies the model's values onto the existing instance and returns that same
            // instance.
            entity = Mapper.Map(model, entity);

            return await Update(entity, userId, clientId);
        }

        public async Task Remove<TEntity>(TEntity entity)
            where TEntity : class
        {
            await DbSemaphore.WaitAsync();

            try
            {
                // A detached entity is attached and marked Deleted, so the caller needs to supply
                // only an object with its key set.
                _context.Set<TEntity>().Remove(entity);

                await _context.SaveChangesAsync(null, null);
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        public async Task RemoveRange<TEntity>(IEnumerable<TEntity> entities)
            where TEntity : class
        {
            await DbSemaphore.WaitAsync();

            try
            {
                // All of the entities are deleted by one save call.
                _context.Set<TEntity>().RemoveRange(entities);

                await _context.SaveChangesAsync(null, null);
            }
            finally
            {
                DbSemaphore.Release();
            }
        }

        /// <summary>
        /// Steps run in a fixed order: the no-tracking choice, then includes, then the filter. For
        /// example, a null predicate with defaults returns the whole set untracked.
        /// </summary>
        private IQueryable<TEntity> GetQuery<TEntity>(Expression<Func<TEntity, bool>> predicate = null,
            bool trackChanges = false,
            Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include = null)
            where TEntity : class
        {
            IQueryable<TEntity> entities = _context.Set<TEntity>();

            if (!trackChanges)
            {
                entities = entities.AsNoTracking();
            }

            if (include != null)
            {
                entities = include(entities);
            }

            if (predicate != null)
            {
                entities = entities.Where(predicate);
            }

            return entities;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The context is disposed only on an explicit Dispose and only once. A call with
            // disposing false still sets the flag.
            if (!_disposed && disposing)
            {
                _context.Dispose();
            }
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
