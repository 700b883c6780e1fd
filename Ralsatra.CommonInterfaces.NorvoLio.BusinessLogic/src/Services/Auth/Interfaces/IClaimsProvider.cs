/*
 * Contract for turning the requested scopes, the requesting client id and a user into the claims
 * to issue; the implementation shown accepts a null user.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Auth.Interfaces
{
    public interface IClaimsProvider
    {
        Task<IEnumerable<Claim>> GetClaims(IEnumerable<string> requestedScopes, string clientId, NorvoLioUserIdentity user);
    }
}
