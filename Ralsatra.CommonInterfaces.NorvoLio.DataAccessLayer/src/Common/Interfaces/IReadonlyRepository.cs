/*
 * Read contract for entities of one type keyed by TKey, implemented by BaseReadonlyRepository.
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
    public interface IReadonlyRepository<TEntity, TKey>
        where TEntity : class
    {
        Task<TEntity> GetById(TKey id);
        /// <summary>
        /// Every argument is optional; the defaults mean no filter, no paging, no sorting and no
        /// related data, matching the parameterless Get.
        /// </summary>
        Task<IList<TEntity>> Get(
            Expression<Func<TEntity, bool>> predicate = null,
            int skip = 0,
            int take = int.MaxValue,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
            Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include = null);
        Task<IList<TEntity>> Get();
    }
}
