/*
 * Takes an incoming X-Correlation-ID header and makes it the request's trace identifier. It also
 * echoes the value on the response and attaches it to log entries as CorrelationId.
 */
using Microsoft.AspNetCore.Http;
using Serilog.Context;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Middleware
{
    [ExcludeFromCodeCoverage]
    public class CorrelationIdLoggingMiddleWare : IMiddleware
    {
        private const string CORRELATION_ID_HEADER = "X-Correlation-ID";

        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            context.Request.Headers.TryGetValue(CORRELATION_ID_HEADER, out var correlationPotentialCollection);
            // With no header, the empty StringValues gives null here, so the request falls through
            // unchanged. With several values, only the first is used.
            var correlationId = correlationPotentialCollection.FirstOrDefault();
            if (!string.IsNullOrEmpty(correlationId))
            {
                context.TraceIdentifier = correlationId;
                // Adding the header is deferred until the response is about to start.
                // TraceIdentifier is read at that moment, so any later downstream change to it is
                // what gets echoed.
                context.Response.OnStarting(() =>
                {
                    context.Response.Headers.Add(CORRELATION_ID_HEADER, context.TraceIdentifier);
                    return Task.CompletedTask;
                });
                using (LogContext.PushProperty("CorrelationId", correlationId))
                {
                    await next.Invoke(context);
                }
                return;
            }

            await next(context);
        }
    }
}
