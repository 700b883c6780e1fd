/*
 * Adds the authenticated caller's client_id claim to Serilog's log context as ClientId for
 * everything that runs later in the request pipeline.
 */
using IdentityServer4.Extensions;
using Microsoft.AspNetCore.Http;
using Serilog.Context;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Middleware
{
    [ExcludeFromCodeCoverage]
    public class ClientLoggingMiddleware : IMiddleware
    {
        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            string clientId = null;
            if (context.User.IsAuthenticated())
            {
                clientId = context.User.Claims.FirstOrDefault(c => c.Type == "client_id")?.Value;
            }

            // Unauthenticated requests, and a missing or blank claim, pass through with no
            // property added.
            if (!String.IsNullOrWhiteSpace(clientId))
            {
                // The property exists only while this scope is open, so it is removed once the
                // downstream pipeline completes.
                using (LogContext.PushProperty("ClientId", clientId))
                {
                    await next(context);
                }
                return;
            }

            await next(context);
        }
    }
}
