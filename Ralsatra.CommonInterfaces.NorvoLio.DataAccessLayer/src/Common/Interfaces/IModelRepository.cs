/*
 * Write operations on the model side, mirroring IRepository but taking and returning TModel
 * objects, while deletion by key still uses TKey.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces
{
    public interface IModelRepository<TModel, TEntity, TKey> : IReadonlyModelRepository<TModel, TEntity, TKey> 
        where TModel : class
        where TEntity : class
    {
        Task<TModel> Add(TModel model);
        Task<IList<TModel>> AddRange(IList<TModel> models);
        Task<TModel> Update(TModel model);
        Task Remove(TKey id);
        Task RemoveRange(IList<TModel> models);
    }
}
