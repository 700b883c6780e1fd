/*
 * Adds CORS and no-cache headers to dynamic responses. Requests under the static folders, and any
 * path that mentions the manifest, pass through unchanged and keep their own caching headers. The
 * headers are registered through OnStarting, so they are added just before the response headers go
 * out, and only where later middleware has not already set the same header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;

namespace Flash.UIService.Middlewares
{
    public class ResponseHeadersMiddleware
    {
        /// <summary>
        /// Matched as path prefixes, case-sensitively, so "/static/app.js" and also "/staticx" are
        /// skipped.
        /// </summary>
        private readonly string[] _staticFilesDirectoryPath = { "/static", "/_configs" };

        private readonly ICacheService _cacheService;

        private readonly RequestDelegate _next;

        private readonly string _manifestFile = "manifest.json";

        public ResponseHeadersMiddleware(RequestDelegate next, ICacheService cacheService)
        {
            _next        = next;
            _cacheService = cacheService;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            // Registering OnStarting after the response has started throws
            // InvalidOperationException, so a started response just passes through.
            if (context.Response.HasStarted)
            {
                await _next(context);
                return;
            }

            if (_staticFilesDirectoryPath.Any(x => context.Request.Path.Value.StartsWith(x, StringComparison.InvariantCulture)))
            {
                await _next(context);
                return;
            }

            // Matches the file name anywhere in the path, for example "/app/manifest.json".
            if (context.Request.Path.Value.Contains(_manifestFile))
            {
                await _next(context);
                return;
            }

            var headers = new Dictionary<string, string>
                          {
                              {
                                  HeaderNames.AccessControlAllowOrigin,
                                  $"http://localhost:{_cacheService.GetApplicationSettingsConfigJson().ControlSoftwareSettings.WebServicePort}"
                              },
                              {
                                  HeaderNames.AccessControlAllowMethods,
                                  "POST,GET,DELETE,PUT,OPTIONS,PATCH"
                              },
                              {
                                  HeaderNames.AccessControlAllowHeaders,
                                  "Accept, Origin, Content-type, Authorization"
                              },
                              {
                                  HeaderNames.AccessControlAllowCredentials,
                                  "true"
                              },
                              {
                                  HeaderNames.CacheControl,
                                  "no-cache, no-store, must-revalidate"
                              },
                              {
                                  HeaderNames.Pragma,
                                  "no-cache"
                              },
                              {
                                  HeaderNames.Expires,
                                  "0"
                              }
                          };

            // The callback runs when the response begins. The ContainsKey check lets headers set
            // further down the pipeline win.
            context.Response.OnStarting(() =>
            {
                foreach (var header in headers)
                {
                    if (!context.Response.Headers.ContainsKey(header.Key))
                    {
                        context.Response.Headers.Add(header.Key, header.Value);
                    }
                }

                return Task.CompletedTask;
            });

            await _next(context);
        }
    }
}
