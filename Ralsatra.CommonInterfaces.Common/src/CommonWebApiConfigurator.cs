using System;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Ralsatra.CommonInterfaces.Common.Helpers;
using Ralsatra.CommonInterfaces.Common.Models.Interfaces;
using Ralsatra.CommonInterfaces.Common.Models.Options;
using Ralsatra.CommonInterfaces.Common.Proxy;
using Ralsatra.CommonInterfaces.Common.Services;

namespace Ralsatra.CommonInterfaces.Common
{
    public static class CommonWebApiConfigurator
    {
        private const int DEFAULT_TIMEOUT_IN_SECONDS = 30;

        public static IServiceCollection AddCommonWebApi(this IServiceCollection services, IConfiguration configuration, int? timeoutInSeconds)
        {
            services.Configure<HostingSettings>(configuration.GetSection(nameof(HostingSettings)));
            // Outgoing HTTPS (master server, own discovery) trusts this installation's root CA besides the machine's store.
            services.ConfigureHttpClientDefaults(builder => builder.ConfigurePrimaryHttpMessageHandler(CreateHandler));
            services.AddMemoryCache();
            services.AddSingleton<ICertificateLoader, CertificateLoader>();
            services.AddTransient<ILinuxCommandRunner, LinuxCommandRunner>();
            services.AddTransient<IWindowsCommandRunner, WindowsCommandRunner>();
            services.AddHttpClient<IFileDownloader, FileDownloader>(client =>
                    client.Timeout = TimeSpan.FromSeconds(timeoutInSeconds ?? DEFAULT_TIMEOUT_IN_SECONDS))
                .ConfigurePrimaryHttpMessageHandler(CreateHandler);

            return services;
        }

        public static IServiceCollection AddRequestsProxy(this IServiceCollection services, int? timeoutInSeconds)
        {
            services.AddHttpClient(RequestsProxyMiddleware.HTTP_CLIENT_NAME, client =>
                    client.Timeout = TimeSpan.FromSeconds(timeoutInSeconds ?? DEFAULT_TIMEOUT_IN_SECONDS))
                .ConfigurePrimaryHttpMessageHandler(CreateHandler);

            return services;
        }

        public static IApplicationBuilder UseRequestsProxy(this IApplicationBuilder app)
        {
            return app.UseMiddleware<RequestsProxyMiddleware>();
        }

        private static HttpMessageHandler CreateHandler()
        {
            return new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (_, certificate, _, _) => CertificatesHelper.ServerCertificateIsValid(certificate)
            };
        }
    }
}
