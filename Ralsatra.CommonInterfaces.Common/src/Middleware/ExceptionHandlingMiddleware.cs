/*
 * Wraps the rest of the request pipeline and turns any exception it throws into a JSON error body
 * with a matching HTTP status. Invoke runs the next delegate and, on failure, passes the exception
 * to HandleExceptionAsync. That method picks the status from the exception type, joins the outer
 * and inner messages, and writes an ApiErrorResponse. The only state is the next delegate, set
 * once in the constructor.
 */
using Microsoft.AspNetCore.Http;
using Ralsatra.CommonInterfaces.Common.Models;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.Common.Models.Helpers;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.Common.Middleware
{
    public class ExceptionHandlingMiddleware
    {
        private readonly RequestDelegate _next;

        public ExceptionHandlingMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            try
            {
                await _next(context);
            }
            catch (Exception ex)
            {
                // Once headers are sent the status can no longer change, so the exception is
                // rethrown with its stack intact instead of writing a second reply.
                if (context.Response.HasStarted)
                    throw;

                await HandleExceptionAsync(context, ex);
            }
        }

        private static Task HandleExceptionAsync(HttpContext context, Exception exception)
        {
            HttpStatusCode statusCode;

            switch (exception)
            {
                // Cases are tried top to bottom and the first match wins, so a subtype listed
                // below its base type would never be reached.
                case NotFoundException _:
                    statusCode = HttpStatusCode.NotFound;
                    break;
                case PermissionDeniedException _:
                    statusCode = HttpStatusCode.Forbidden;
                    break;
                case MissingParameterException _:
                    statusCode = HttpStatusCode.BadRequest;
                    break;
                case ValidationException _:
                    statusCode = HttpStatusCode.BadRequest;
                    break;
                case AggregateException _:
                    statusCode = HttpStatusCode.BadRequest;
                    break;
                case Models.Exceptions.DatabaseException _:
                    statusCode = HttpStatusCode.BadRequest;
                    break;
                case ConcurrencyException _:
                    statusCode = HttpStatusCode.Conflict;
                    break;
                case OperationException _:
                    statusCode = HttpStatusCode.InternalServerError;
                    break;
                // Only these two exact messages map to 404; any other InvalidOperationException
                // falls through to 500.
                case InvalidOperationException _ when exception.Message.Equals("Enumerator failed to MoveNextAsync.") || exception.Message.Equals("Sequence contains no elements"):
                    statusCode = HttpStatusCode.NotFound;
                    break;
                default:
                    statusCode = HttpStatusCode.InternalServerError;
                    break;
            }

            string message = exception.Message;
            // Only one inner level is added, e.g. outer "A" and inner "B" give "A\r\nB".
            if (!string.IsNullOrEmpty(exception.InnerException?.Message))
                message += "\r\n" + exception.InnerException.Message;

            // Null for every exception other than ValidationException.
            object[] errors = (exception as ValidationException)?.Errors;
            var apiResponse = new ApiErrorResponse((int)statusCode, message, errors);

            context.Response.StatusCode = (int)statusCode;

            return context.Response.WriteAsJsonAsync(apiResponse, JsonSerializerDefaultOptions.Get());
        }
    }
}
