/*
 * Base for repositories that holds the injected AutoMapper instance and one static semaphore, which
 * every repository instance in the process shares.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using AutoMapper;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories
{
    [ExcludeFromCodeCoverage]
    public class BaseRepository
    {
        protected readonly IMapper Mapper;
        /// <summary>
        /// Serializes database work; unlike a mutex it may be released from any thread.
        /// </summary>
        protected static readonly SemaphoreSlim DbSemaphore = new SemaphoreSlim(1, 1);

        protected BaseRepository(IMapper mapper)
        {
            Mapper = mapper;
        }
    }
}
