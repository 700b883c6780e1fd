/*
 * Write contract on top of the read contract; BaseRepository implements it with an immediate save
 * per call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces
{
    public interface IRepository<TEntity, TKey> : IReadonlyRepository<TEntity, TKey> 
        where TEntity : class
    {
        Task<TEntity> Add(TEntity entity);
        Task<IList<TEntity>> AddRange(IList<TEntity> entities);
        Task<TEntity> Update(TEntity entity);
        /// <summary>
        /// Removes by key, unlike RemoveRange, which takes entities.
        /// </summary>
        Task Remove(TKey id);
        Task RemoveRange(IList<TEntity> entities);
    }
}
