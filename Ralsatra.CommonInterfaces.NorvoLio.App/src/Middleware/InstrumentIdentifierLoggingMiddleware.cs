/*
 * Tags log entries with an Instrument property built from two request headers, device type and
 * serial number, for the rest of the pipeline. Both constants are looked up in the request
 * headers, not the query string.
 */
using Microsoft.AspNetCore.Http;
using Serilog.Context;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Middleware
{
    [ExcludeFromCodeCoverage]
    public class InstrumentIdentifierLoggingMiddleware : IMiddleware
    {
        private const string DEVICE_TYPE_QUERY_KEY = "RALSATRA-DEVICE-TYPE";
        private const string SERIAL_NUMBER_QUERY_KEY = "RALSATRA-SERIAL-NUMBER";

        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            context.Request.Headers.TryGetValue(DEVICE_TYPE_QUERY_KEY, out var deviceType);
            context.Request.Headers.TryGetValue(SERIAL_NUMBER_QUERY_KEY, out var serialNumber);
            var deviceTypeFromHeader = deviceType.FirstOrDefault();
            var serialNumberFromHeader = serialNumber.FirstOrDefault();

            // Both headers must be non-blank; if either is missing, no property is pushed.
            if (!string.IsNullOrWhiteSpace(deviceTypeFromHeader) && !string.IsNullOrWhiteSpace(serialNumberFromHeader))
            {
                // The values are joined with '&', so device type "A" and serial "42" give "A&42".
                using (LogContext.PushProperty("Instrument", $"{deviceTypeFromHeader}&{serialNumberFromHeader}"))
                {
                    await next.Invoke(context);
                }
                return;
            }
            await next(context);
        }
    }
}
