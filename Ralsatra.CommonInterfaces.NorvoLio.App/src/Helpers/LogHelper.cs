/*
 * Picks the Serilog level for a request log entry: Error for an exception or a 5xx status,
 * Information when no endpoint matched, otherwise Debug.
 */
using Microsoft.AspNetCore.Http;
using Serilog.Events;
using System;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Helpers
{
    public static class LogHelper
    {
        public static LogEventLevel GetLogLevel(HttpContext ctx, double elapsed, Exception ex)
        {
            if (ex != null)
            {
                return LogEventLevel.Error;
            }

            if (ctx.Response.StatusCode >= 500)
            {
                return LogEventLevel.Error;
            }

            // A request that matched no route is logged at the higher level.
            return ctx.GetEndpoint() == null
                ? LogEventLevel.Information
                : LogEventLevel.Debug;
        }
    }
}
