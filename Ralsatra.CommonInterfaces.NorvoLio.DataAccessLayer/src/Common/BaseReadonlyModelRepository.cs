/*
 * Read side of the model layer: each query is delegated to an entity repository, and every
 * returned entity is mapped to the model type through AutoMapper. The results are materialised
 * into a new list. Derived repositories inherit these reads and reach the same mapper and
 * repository through the protected fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore.Query;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common
{
    public class BaseReadonlyModelRepository<TModel, TEntity, TKey> : IReadonlyModelRepository<TModel, TEntity, TKey>
        where TModel : class
        where TEntity : class
    {
        protected readonly IMapper Mapper;
        protected readonly IReadonlyRepository<TEntity, TKey> ReadonlyRepository;

        public BaseReadonlyModelRepository(IReadonlyRepository<TEntity,TKey> readonlyRepository, IMapper mapper)
        {
            ReadonlyRepository = readonlyRepository;
            Mapper = mapper;
        }

        public async Task<IList<TModel>> Get()
        {
            return (await ReadonlyRepository.Get())
                   .Select(x => Mapper.Map<TModel>(x))
                   .ToList();
        }

        public async Task<TModel> GetById(TKey id)
        {
            TEntity entity = await ReadonlyRepository.GetById(id);
            // A missing entity returns default before the mapper is called; because TModel is
            // constrained to a class, default is null.
            if (entity == null)
                return default;
            return Mapper.Map<TModel>(entity);
        }

        /// <summary>
        /// Filtering, paging, ordering and eager loading are all expressed on the entity type and
        /// passed through unchanged. The defaults of skip 0 and take int.MaxValue mean every
        /// matching row.
        /// </summary>
        public async Task<IList<TModel>> Get(Expression<Func<TEntity, bool>> predicate = null,
                                  int skip = 0,
                                  int take = int.MaxValue,
                                  Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null,
                                  Func<IQueryable<TEntity>, IIncludableQueryable<TEntity, object>> include = null)
        {
            return (await ReadonlyRepository.Get(predicate, skip, take, orderBy, include))
                   .Select(x => Mapper.Map<TModel>(x))
                   .ToList();
        }
    }
}
