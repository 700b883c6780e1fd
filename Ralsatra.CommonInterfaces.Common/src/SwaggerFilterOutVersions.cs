using System;
using System.Linq;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace Ralsatra.CommonInterfaces.Common
{
    /// <summary>
    /// Every route exists as api/... and api/v1/...; the document keeps the api/v1/ one.
    /// </summary>
    public class SwaggerFilterOutVersions : IDocumentFilter
    {
        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            foreach (var path in swaggerDoc.Paths.Keys.ToList())
            {
                if (path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase)
                    && !path.StartsWith("/api/v", StringComparison.OrdinalIgnoreCase)
                    && swaggerDoc.Paths.ContainsKey("/api/v1/" + path.Substring(5)))
                {
                    swaggerDoc.Paths.Remove(path);
                }
            }
        }
    }
}
