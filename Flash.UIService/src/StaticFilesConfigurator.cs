/*
 * Serves one directory under the content root at a given request path. It maps directory requests
 * to a default document, and marks every served file as cacheable for a year.
 */
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.FileProviders;
using Microsoft.Net.Http.Headers;

namespace Flash.UIService
{
    public static class StaticFilesConfigurator
    {
        public static void UseStaticDirectory(this IApplicationBuilder app, IWebHostEnvironment env, string directoryName, string requestPath = "")
        {
            var targetStaticPath = Path.Combine(env.ContentRootPath, directoryName);
            // PhysicalFileProvider throws if the directory is missing, so it is created first. If
            // it already exists this does nothing.
            Directory.CreateDirectory(targetStaticPath);

            // Must be registered before UseStaticFiles: it only rewrites a directory URL to its
            // default file, and the static-file middleware then serves that file.
            app.UseDefaultFiles(new DefaultFilesOptions
            {
                FileProvider = new PhysicalFileProvider(targetStaticPath), 
                RequestPath = requestPath
            });

            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider   = new PhysicalFileProvider(targetStaticPath), 
                RequestPath    = requestPath, 
                OnPrepareResponse = context =>
                {
                    // 31536000 seconds equals 365 days.
                    context.Context.Response.Headers[HeaderNames.CacheControl] = "public,max-age=31536000";
                }
            });
        }
    }
}
