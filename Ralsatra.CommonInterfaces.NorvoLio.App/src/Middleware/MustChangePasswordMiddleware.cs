/*
 * Blocks authenticated users who carry a must_change_password claim from every endpoint except the
 * password-change POST. They get a 403 answer with a camel-cased JSON error body. It is a
 * conventional middleware that receives the next delegate in its constructor.
 */
using IdentityServer4.Extensions;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Ralsatra.CommonInterfaces.Common.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Middleware
{
    public class MustChangePasswordMiddleware
    {
        /// <summary>
        /// Matches either one or more characters from 'v', word characters, '+' and '/', or
        /// nothing. This lets the allowed path take an optional version segment, so both
        /// "api/users/change-password" and "api/v1/users/change-password" match.
        /// </summary>
        private const string API_VERSION_REGEX = @"([v\w+\/]+|)";
        private readonly RequestDelegate _next;

        private readonly IReadOnlyCollection<(string pathPattern, string method)> _allowedUrls = new ReadOnlyCollection<(string, string)>(new List<(string, string)>
        {
            ($"api/{API_VERSION_REGEX}users/change-password", HttpMethods.Post)
        });

        public MustChangePasswordMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            // Only the presence of the claim counts; its value is never inspected.
            if (context.User.IsAuthenticated() && context.User.HasClaim(c => c.Type == "must_change_password") 
                && !IsAllowedUrl(context.Request))
            {
                var errorResponse = new ApiErrorResponse(403,
                    "User's password must be changed during first login.", null);

                context.Response.StatusCode = 403;
                await context.Response.WriteJsonAsync(JsonConvert.SerializeObject(errorResponse, new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    NullValueHandling = NullValueHandling.Ignore
                }));
                // The method returns without calling the next delegate, so the request ends here
                // with the 403 body.
                return;
            }
            await _next(context);
        }

        private bool IsAllowedUrl(HttpRequest request)
        {
            // The regex is unanchored, so the pattern can match anywhere in the path, for example
            // after the leading '/'. The method must equal the listed one exactly as a string.
            return _allowedUrls.Any(au => au.method == request.Method && Regex.IsMatch(request.Path, au.pathPattern, RegexOptions.IgnoreCase));
        }
    }
}
