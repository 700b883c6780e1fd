/*
 * Writable counterpart of the read-only model repository. Each write maps the incoming models to
 * entities with the shared AutoMapper instance and passes them to the entity repository. What that
 * repository returns is mapped back into models, so callers see any values it fills in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common
{
    public class BaseModelRepository<TModel, TEntity, TKey> : BaseReadonlyModelRepository<TModel, TEntity, TKey>, IModelRepository<TModel, TEntity, TKey>
        where TModel : class
        where TEntity : class
    {
        /// <summary>
        /// Holds the same object that is passed to the base as its read-only repository, typed here
        /// for writes.
        /// </summary>
        protected readonly IRepository<TEntity, TKey> Repository;

        public BaseModelRepository(IRepository<TEntity, TKey> repository, IMapper mapper) : base(repository, mapper)
        {
            Repository = repository;
        }

        public async Task<TModel> Add(TModel model)
        {
            TEntity entity = Mapper.Map<TEntity>(model);
            TEntity added = await Repository.Add(entity);
            return Mapper.Map<TModel>(added);
        }

        public async Task<IList<TModel>> AddRange(IList<TModel> models)
        {
            List<TEntity> entities = models.Select(x => Mapper.Map<TEntity>(x)).ToList();
            return (await Repository.AddRange(entities)).Select(x => Mapper.Map<TModel>(x)).ToList();
        }

        public async Task<TModel> Update(TModel model)
        {
            TEntity entity = Mapper.Map<TEntity>(model);
            TEntity updated = await Repository.Update(entity);
            return Mapper.Map<TModel>(updated);
        }

        /// <summary>
        /// Removal by key needs no mapping, so the id goes straight to the entity repository.
        /// </summary>
        public async Task Remove(TKey id)
        {
            await Repository.Remove(id);
        }

        public async Task RemoveRange(IList<TModel> models)
        {
            // Unlike Remove, whole models are mapped here, so the entity repository receives full
            // entities rather than keys.
            List<TEntity> entities = models.Select(x => Mapper.Map<TEntity>(x)).ToList();
            await Repository.RemoveRange(entities);
        }
    }
}
