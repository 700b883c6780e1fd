using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Talbetra.Flash.Common.Logger;

namespace Flash.UIService.Middlewares
{
    /// <summary>
    /// Logs each request with its caller, the response status and how long it took.
    /// </summary>
    public class LoggingMiddleware
    {
        #region Fields

        private readonly ICSWLogger _logger;
        private readonly RequestDelegate _next;

        #endregion

        public LoggingMiddleware(RequestDelegate next, ICSWLogger logger)
        {
            _next   = next;
            _logger = logger;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            var request = context.Request;
            var user = context.User?.Identity?.IsAuthenticated == true ? context.User.Identity.Name : "anonymous";
            var stopwatch = Stopwatch.StartNew();

            _logger.LogDebug($"Request {request.Method} {request.Path}{request.QueryString} from {context.Connection.RemoteIpAddress} ({user})");

            await _next(context);

            _logger.LogInfo($"{request.Method} {request.Path} -> {context.Response.StatusCode} in {stopwatch.ElapsedMilliseconds} ms ({user})");
        }
    }
}
