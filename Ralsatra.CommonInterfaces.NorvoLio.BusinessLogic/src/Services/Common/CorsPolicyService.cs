/*
 * Accepts every CORS origin by switching IdentityServer's default policy to allow-all. When the
 * request carries a form with a client_id field, it writes that client id to the debug log before
 * deferring to the base decision.
 */
using IdentityServer4.Configuration;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common;

[ExcludeFromCodeCoverage]
public class CorsPolicyService : DefaultCorsPolicyService
{
    public CorsPolicyService(IHttpContextAccessor context, ILogger<DefaultCorsPolicyService> logger) : base(logger)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));

        // With AllowAll set, the base IsOriginAllowedAsync approves any origin it is given.
        base.AllowAll = true;
    }

    #region Methods

    public override Task<bool> IsOriginAllowedAsync(string origin)
    {
        // HasFormContentType is checked first because reading Form on a request without form
        // content throws.
        if (_context.HttpContext != null && _context.HttpContext.Request.HasFormContentType &&
            _context.HttpContext.Request.Form.TryGetValue("client_id", out var clientId))
        {
            Logger.LogDebug($"Allowing request for client {clientId.FirstOrDefault()}");
        }

        return base.IsOriginAllowedAsync(origin);
    }

    #endregion

    #region Fields

    private readonly IHttpContextAccessor _context;

    #endregion
}
