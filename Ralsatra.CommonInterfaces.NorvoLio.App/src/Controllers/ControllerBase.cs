/*
 * Base controller that reads the caller's identity from claims and carries the
 * ModelValidationFilter attribute. Both properties throw NotAuthenticatedException when the
 * principal is missing or reports itself as unauthenticated.
 */
using Microsoft.AspNetCore.Mvc;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.App.Filters;
using System.Linq;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    [ModelValidationFilter]
    public class ControllerBase : Microsoft.AspNetCore.Mvc.ControllerBase
    {
        protected string ClientId
        {
            get
            {
                // A null Identity makes the comparison null rather than false, so only an identity
                // that explicitly reports unauthenticated throws here.
                if (User == null || User.Identity?.IsAuthenticated == false)
                {
                    throw new NotAuthenticatedException("User is not authenticated, can't use UserId");
                }

                // First throws if no client_id claim exists.
                return User.Claims.First(c => c.Type == "client_id").Value;
            }
        }

        protected string UserId
        {
            get
            {
                if (User == null || User.Identity?.IsAuthenticated == false)
                {
                    throw new NotAuthenticatedException("User is not authenticated, can't use UserId");
                }
                var claim = User.Claims.FirstOrDefault(c => c.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier");
                // With no name-identifier claim and client_id "abc", UserId returns "Client
                // (abc)".
                return (claim != null) ? claim.Value : "Client (" + ClientId + ")";
            }
        }
    }
}
