/*
 * Read contract that returns TModel objects while queries are written against TEntity: predicate,
 * orderBy and include see the entity type, so callers filter on stored fields and receive mapped
 * models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces
{
    public interface IReadonlyModelRepository<TModel, TEntity, TKey> 
        where TModel : class
        where TEntity : class
    {
        Task<TModel> GetById(TKey id);
        /// <summary>
        /// Same optional arguments and defaults as IReadonlyRepository.
        /// </summary>
        Task<IList<TModel>> Get(
            Expression<Func<TEntity, bool>> predicate = null,
            int skip = 0,
            int take = int.MaxValue,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include = null);
        Task<IList<TModel>> Get();
    }
}
