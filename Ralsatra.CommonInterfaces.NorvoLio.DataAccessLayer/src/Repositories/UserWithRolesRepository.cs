/*
 * Read-only access to user identities mapped to UserWithRoles. It adds no members, so how much
 * role data appears depends on the mapping configuration and on the include argument callers pass
 * to Get.
 */
using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories
{
    [ExcludeFromCodeCoverage]
    public class UserWithRolesRepository : BaseReadonlyModelRepository<UserWithRoles, NorvoLioUserIdentity, string>, IUserWithRolesRepository
    {
        public UserWithRolesRepository(IReadonlyRepository<NorvoLioUserIdentity, string> userRepository, IMapper mapper) : base(userRepository, mapper) { }
    }
}
