/*
 * Exposes NorvoLioRole entities, keyed by string, as read-only Role models through the mapper; the
 * base class supplies every operation and this class only forwards its two dependencies.
 */
using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Role = Ralsatra.CommonInterfaces.NorvoLio.Models.Models.Role;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories
{
    [ExcludeFromCodeCoverage]
    public class RoleRepository : BaseReadonlyModelRepository<Role, Entities.Models.NorvoLioRole, string>, IRoleRepository
    {
        public RoleRepository(IReadonlyRepository<Entities.Models.NorvoLioRole, string> roleReadonlyRepository, IMapper mapper)
            : base(roleReadonlyRepository, mapper)
        { }
    }
}
