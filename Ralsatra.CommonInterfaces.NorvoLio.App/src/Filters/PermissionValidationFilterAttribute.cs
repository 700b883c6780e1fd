/*
 * Authorization filter that lets a request through when the action has AllowAnonymous, or when the
 * user is authenticated and holds the configured role or scope. Roles count only for tokens whose
 * authnmethodsreferences claim is "NorvoLio Bearer JWT", and they are checked with a GLOBAL_
 * prefix. Scopes count only for all other tokens. If both a role and a scope are set, either one
 * suffices. Otherwise context.Result becomes an UnauthorizedResult whose message names what was
 * required.
 */
using IdentityServer4.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Ralsatra.CommonInterfaces.Common.Models;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Filters
{
    [ExcludeFromCodeCoverage]
    public class PermissionValidationFilterAttribute : AuthorizeAttribute, IAuthorizationFilter
    {
        private const string GlobalUsersIdentifier = "GLOBAL";

        private readonly string _role;
        private readonly string _scope;

        public PermissionValidationFilterAttribute(string role = default, string scope = default)
        {
            _role = role;
            _scope = scope;
        }

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            // Looks only for an AllowAnonymousFilter among the action descriptor's filters, and
            // finding one skips every permission check.
            if ((context.ActionDescriptor as ControllerActionDescriptor)
                .FilterDescriptors.Any(z => z.Filter.GetType() == typeof(AllowAnonymousFilter)))
            {
                return;
            }

            var roleIsDefined = !string.IsNullOrWhiteSpace(_role);
            var scopeIsDefined = !string.IsNullOrWhiteSpace(_scope);

            // Case table: role only uses HasRole, scope only uses HasScope, and both accept
            // either. If neither is defined, no branch matches, so the request is always rejected,
            // with the message "scope: ''".
            if (context.HttpContext.User.IsAuthenticated()
                && ((!scopeIsDefined && roleIsDefined && HasRole(context))
                    || (scopeIsDefined && !roleIsDefined && HasScope(context))
                    || (scopeIsDefined && roleIsDefined && (HasScope(context) || HasRole(context)))))
            {
                return;
            }

            var builder = new StringBuilder("You have insufficient rights (required ");

            if (roleIsDefined)
            {
                // Example: role CLIENTS_READ with scope identity_setup gives "You have
                // insufficient rights (required role: 'GLOBAL_CLIENTS_READ' or scope:
                // 'identity_setup')."
                builder.AppendFormat("role: '{0}_{1}'", GlobalUsersIdentifier, _role);
                if (scopeIsDefined) { builder.AppendFormat(" or scope: '{0}'", _scope); }
            }
            else
            {
                builder.AppendFormat("scope: '{0}'", _scope);
            }

            context.Result = new UnauthorizedResult(builder.Append(").").ToString());
        }

        private bool HasScope(AuthorizationFilterContext context)
        {
            // A token marked "NorvoLio Bearer JWT" never passes here, so a token can satisfy at
            // most one of HasScope and HasRole.
            return !context.HttpContext.User.HasClaim("http://schemas.microsoft.com/claims/authnmethodsreferences",
                                                      "NorvoLio Bearer JWT")
                   && context.HttpContext.User.HasClaim("scope", _scope);
        }

        private bool HasRole(AuthorizationFilterContext context)
        {
            // It is necessary for the case when identity provider is on-prem NorvoLio
            // Roles are fully qualified, prefix in the case is 'GLOBAL'
            return context.HttpContext.User.HasClaim("http://schemas.microsoft.com/claims/authnmethodsreferences",
                                                     "NorvoLio Bearer JWT")
                   && context.HttpContext.User.IsInRole($"{GlobalUsersIdentifier}_{_role}");
        }
    }
}
