/*
 * Reads the bearer token from the Authorization header of the HTTP context captured at
 * construction.
 */
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;

namespace Flash.UIService.Services
{
    /// <summary>
    /// Access token provider.
    /// </summary>
    public class AccessTokenProvider : IAccessTokenProvider
    {
        #region Fields

        private readonly HttpContext _httpContext;

        #endregion

        public AccessTokenProvider(IHttpContextAccessor httpContextAccessor)
        {
            // The context is captured once here, so an instance serves one request. A null
            // accessor leaves it null, and GetToken then returns null.
            _httpContext = httpContextAccessor?.HttpContext;
        }

        public string GetToken()
        {
            if (_httpContext is null || !_httpContext.Request.Headers.ContainsKey(HeaderNames.Authorization))
            {
                return null;
            }

            var authHeader = _httpContext.Request.Headers[HeaderNames.Authorization];

            // Removes every case-sensitive "Bearer" and trims: "Bearer abc" gives "abc".
            return authHeader.FirstOrDefault()?
                              .Replace("Bearer", string.Empty)
                              .Trim();
        }
    }
}
