/*
 * Base for repositories that holds the injected AutoMapper instance and one static Mutex, which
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
        protected static readonly Mutex Mutex = new Mutex();

        protected BaseRepository(IMapper mapper)
        {
            Mapper = mapper;
        }
    }
}
