/*
 * Copies each request's claims identity into the logged-user service, then passes the request on.
 */
using System.Security.Claims;
using System.Threading.Tasks;
using Flash.Common.Services.LoggedUser.Abstractions;
using Microsoft.AspNetCore.Http;

namespace Flash.UIService.Middlewares
{
    public class SecurityMiddleware
    {
        #region Fields

        private readonly ILoggedUserService _loggedUserService;
        private readonly RequestDelegate _next;

        #endregion

        public SecurityMiddleware(RequestDelegate next, ILoggedUserService loggedUserService)
        {
            _next              = next;
            _loggedUserService = loggedUserService;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            // IsAuthenticated is not checked, so an anonymous request's empty ClaimsIdentity is
            // also passed to SetUser.
            if (context?.User?.Identity is ClaimsIdentity claimsIdentity)
            {
                _loggedUserService.SetUser(claimsIdentity);
            }

            await _next(context);
        }
    }
}
