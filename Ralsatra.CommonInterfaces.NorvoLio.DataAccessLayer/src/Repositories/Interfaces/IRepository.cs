/*
 * Generic, disposable data access contract keyed by entity type. Reads take an optional expression
 * predicate over TEntity, and the two-type-parameter forms return TModel instead of the entity.
 * GetEntities can also take an EF Core include chain, and GetEntity takes a trackChanges flag that
 * defaults to false. Writes take a userId, optional on the plain Add, and an optional clientId;
 * Add and Update return the entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore.Query;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces
{
    public interface IRepository : IDisposable
    {
        /// <summary>
        /// The query is a FormattableString, so interpolated values stay separate from the SQL text
        /// until the implementation consumes them.
        /// </summary>
        Task<IList<TModel>> GetExecutedSql<TModel, TEntity>(FormattableString query) where TModel : class where TEntity : class;

        Task<IList<TModel>> GetList<TModel, TEntity>(Expression<Func<TEntity, bool>> predicate = null) where TModel : class where TEntity : class;

        Task<IList<TEntity>> GetEntities<TEntity>(Expression<Func<TEntity, bool>> predicate = null, Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include = null) where TEntity : class;

        Task<TModel> Get<TModel, TEntity>(Expression<Func<TEntity, bool>> predicate = null) where TModel : class where TEntity : class;

        Task<TEntity> GetEntity<TEntity>(Expression<Func<TEntity, bool>> predicate = null, bool trackChanges = false) where TEntity : class;

        Task<bool> Exists<TEntity>(Expression<Func<TEntity, bool>> predicate = null) where TEntity : class;

        Task<TEntity> Add<TEntity>(TEntity entity, string userId = null, string clientId = null) where TEntity : class;

        Task<TEntity> Add<TEntity, TModel>(TModel model, string userId, string clientId = null) where TEntity : class where TModel : class;

        Task<TEntity> Update<TEntity>(TEntity entity, string userId, string clientId = null) where TEntity : class;

        Task<TEntity> Update<TEntity, TModel>(TEntity entity, TModel model, string userId, string clientId = null) where TEntity : class where TModel : class;

        Task Remove<TEntity>(TEntity entity) where TEntity : class;

        Task RemoveRange<TEntity>(IEnumerable<TEntity> entities) where TEntity : class;
    }
}
