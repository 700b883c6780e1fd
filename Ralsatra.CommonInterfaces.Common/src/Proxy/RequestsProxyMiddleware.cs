using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models.Helpers;
using Ralsatra.CommonInterfaces.Common.Models.Interfaces;

namespace Ralsatra.CommonInterfaces.Common.Proxy
{
    /// <summary>
    /// Forwards each request, except the excluded endpoints, to the master server when one is set,
    /// and copies its answer back.
    /// </summary>
    public class RequestsProxyMiddleware
    {
        public const string HTTP_CLIENT_NAME = "RequestsProxy";
        private static readonly string[] _skippedHeaders = { "Host", "Transfer-Encoding", "Content-Length", "Content-Type" };

        private readonly RequestDelegate _next;
        private readonly ILogger<RequestsProxyMiddleware> _logger;

        public RequestsProxyMiddleware(RequestDelegate next, ILogger<RequestsProxyMiddleware> logger)
        {
            _next = next;
            _logger = logger;
        }

        public async Task Invoke(HttpContext context, IExcludedEndpointsProvider excludedEndpointsProvider,
            IHttpClientFactory httpClientFactory, IRequestsProxyTarget target = null)
        {
            var targetUrl = target?.GetTargetUrl();
            var path = context.Request.Path.Value ?? "/";
            if (string.IsNullOrEmpty(targetUrl) || excludedEndpointsProvider.IsExcluded(path, true))
            {
                await _next(context);
                return;
            }

            var uri = UrlHelper.Combine(targetUrl, path + context.Request.QueryString);
            _logger.LogInformation($"Forwarding '{context.Request.GetDisplayUrl()}' to '{uri}'");

            using var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), uri);
            if (context.Request.ContentLength > 0 || context.Request.Headers.ContainsKey("Transfer-Encoding"))
            {
                request.Content = new StreamContent(context.Request.Body);
                if (!string.IsNullOrEmpty(context.Request.ContentType))
                {
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", context.Request.ContentType);
                }
            }

            foreach (var header in context.Request.Headers.Where(h => !_skippedHeaders.Contains(h.Key, StringComparer.OrdinalIgnoreCase)))
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value.ToArray());
            }

            var client = httpClientFactory.CreateClient(HTTP_CLIENT_NAME);
            using var response = await client.SendAsync(request);
            await response.Content.LoadIntoBufferAsync();
            await target.ProcessResponse(response);

            context.Response.StatusCode = (int)response.StatusCode;
            foreach (var header in response.Headers.Concat(response.Content.Headers)
                         .Where(h => !h.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase)))
            {
                context.Response.Headers[header.Key] = header.Value.ToArray();
            }

            context.Response.Headers.Remove("Content-Length");
            await response.Content.CopyToAsync(context.Response.Body);
        }
    }
}
