/*
 * Wraps the rest of the request pipeline and turns any exception from later middleware into a JSON
 * ServiceResponse with HTTP 500. A ServiceException keeps its own error code, and any other
 * exception is reported as Unknown with its message.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Flash.UIService.Middlewares
{
    public class ErrorHandlingMiddleware
    {
        #region Fields

        private readonly RequestDelegate _next;

        #endregion

        public ErrorHandlingMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            try
            {
                await _next(context);
            }
            catch (Exception ex)
            {
                var contentType = "application/json";
                // Once the headers have been sent, the status and content type can no longer
                // change. The exception is then dropped and the partial response stands.
                if (context.Response.HasStarted)
                {
                    return;
                }

                string info;
                HttpStatusCode statusCode;
                if (ex is ServiceException exception)
                {
                    // The drawer-fault case sends a boolean payload instead of the message. A null
                    // payload becomes false, and the cast expects the payload to be a boolean.
                    if (exception.ServiceErrorCode == ServiceResponseCode.ServiceTestAndCalibrationDrawerFaultedException)
                    {
                        statusCode = HttpStatusCode.InternalServerError;
                        var payload = (bool)(exception.Payload ?? false);
                        info = JsonConvert.SerializeObject(new ServiceResponse<bool>(exception.ServiceErrorCode, payload));
                    }
                    else
                    {
                        // Every branch uses 500; the branches differ only in the body they write.
                        statusCode = HttpStatusCode.InternalServerError;
                        info = JsonConvert.SerializeObject(new ServiceResponse<string>(exception.ServiceErrorCode, exception.Message));
                    }
                }
                else
                {
                    statusCode = HttpStatusCode.InternalServerError;
                    info = JsonConvert.SerializeObject(new ServiceResponse<string>(ServiceResponseCode.Unknown, ex.Message));
                }

                context.Response.ContentType = contentType;
                context.Response.StatusCode = (int)statusCode;

                await context.Response.WriteAsync(info);
            }
        }
    }
}
