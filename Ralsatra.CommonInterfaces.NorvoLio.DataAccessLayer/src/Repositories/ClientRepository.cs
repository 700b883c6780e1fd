/*
 * Exposes IdentityServer4 client entities, keyed by int, as read-only Client models; all behaviour
 * comes from BaseReadonlyModelRepository, which receives the entity read-only repository and the
 * mapper.
 */
using System.Diagnostics.CodeAnalysis;
using AutoMapper;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Client = Ralsatra.CommonInterfaces.NorvoLio.Models.Models.Client;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories
{
    [ExcludeFromCodeCoverage]
    public class ClientRepository : BaseReadonlyModelRepository<Client, IdentityServer4.EntityFramework.Entities.Client, int>, IClientRepository
    {
        /// <summary>
        /// Both arguments go straight to the base class; no state is kept here.
        /// </summary>
        public ClientRepository(IReadonlyRepository<IdentityServer4.EntityFramework.Entities.Client, int> clientReadonlyRepository, IMapper mapper)
            : base(clientReadonlyRepository, mapper)
        { }
    }
}
