/*
 * Reads identity values from the current principal. Both methods throw NotAuthenticatedException
 * when the principal is null or not authenticated.
 */
using System.Diagnostics.CodeAnalysis;
using IdentityServer4.Extensions;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using System.Linq;
using System.Security.Claims;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Extensions
{
    [ExcludeFromCodeCoverage]
    public static class ClaimsPrincipalExtensions
    {
        public static string GetClientId(this ClaimsPrincipal user)
        {
            if (user == null || !user.IsAuthenticated())
            {
                throw new NotAuthenticatedException($"User is not authenticated, can't use {nameof(GetClientId)}");
            }
            // First throws InvalidOperationException if no client_id claim exists, so use this
            // only for tokens that carry one.
            return user.Claims.First(c => c.Type == "client_id").Value;
        }

        public static string GetCurrentUserId(this ClaimsPrincipal user)
        {
            if (user == null || !user.IsAuthenticated())
            {
                throw new NotAuthenticatedException($"User is not authenticated, can't use {nameof(GetCurrentUserId)}");
            }
            // Unlike GetClientId, a missing name-identifier claim yields null rather than an
            // exception.
            var claim = user.Claims.FirstOrDefault(c => c.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier");

            return claim?.Value;
        }
    }
}
