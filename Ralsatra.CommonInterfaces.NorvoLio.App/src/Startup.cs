/*
 * Sets up the web host. ConfigureServices registers entities, data access, the identity server,
 * business logic, hosted services, CORS, controllers with Newtonsoft JSON, API versioning, the
 * requests proxy, health checks and Swagger. Configure seeds identity data and then builds the
 * request pipeline, whose order decides which middleware wraps which. The connection string is
 * computed once in the constructor and shared by both methods. Hosted services are stopped when
 * the application begins stopping.
 */
using AutoMapper;
using FluentValidation.AspNetCore;
using HealthChecks.UI.Client;
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics.HealthChecks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Ralsatra.CommonInterfaces.Common;
using Ralsatra.CommonInterfaces.Common.Helpers;
using Ralsatra.CommonInterfaces.Common.Middleware;
using Ralsatra.CommonInterfaces.Common.Models;
using Ralsatra.CommonInterfaces.NorvoLio.App.HealthChecks;
using Ralsatra.CommonInterfaces.NorvoLio.App.Middleware;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer;
using Ralsatra.CommonInterfaces.NorvoLio.Entities;
using Ralsatra.CommonInterfaces.NorvoLio.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;
using Serilog;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

namespace Ralsatra.CommonInterfaces.NorvoLio.App
{
    [ExcludeFromCodeCoverage]
    public class Startup
    {
        private const string CORS_POLICY = "NorvoLioPolicy";
        private readonly string _connectionString;
        private readonly IConfiguration _configuration;
        private readonly IWebHostEnvironment _environment;

        public Startup(IConfiguration configuration, IWebHostEnvironment environment)
        {
            _configuration = configuration;
            _environment = environment;
            // Entities, the server registration and the server pipeline all receive this same
            // connection string.
            _connectionString = NorvoLioDataAccessLayerConfigurator.GetConnectionString(configuration);
        }

        public void Configure(IApplicationBuilder app, IHostApplicationLifetime applicationLifetime)
        {
            // When ApplicationStopping fires, this calls StopHostedServices on the app.
            applicationLifetime.ApplicationStopping.Register(() => OnStopping(app));

            var mapper = app.ApplicationServices.GetRequiredService<IMapper>();
            // Configured client models are mapped to IdentityServer Client objects before seeding.
            // The last argument is true outside Production.
            var clients = NorvoLioServerConfig.Clients.Select(c => mapper.Map<Client>(c)).ToList();
            app.UseNorvoLioEntities(clients, NorvoLioServerConfig.Scopes, NorvoLioServerConfig.Roles, !_environment.IsProduction());

            // Registered first, so it wraps every middleware and endpoint added after it.
            app.UseMiddleware<ExceptionHandlingMiddleware>();

            // Applies the policy from ConfigureServices, which allows any origin, header and
            // method.
            app.UseCors(CORS_POLICY);

            app.UseSerilogRequestLogging(opt =>
             {
                 opt.MessageTemplate = "{RemoteIpAddress} {RequestScheme} {RequestHost} {RequestMethod} {RequestPath} responded {StatusCode} in {Elapsed:0.0000} ms";
                 // Fills the RequestHost, RequestScheme and RemoteIpAddress placeholders used by
                 // the message template above.
                 opt.EnrichDiagnosticContext = (diagnosticContext, httpContext) =>
                 {
                     diagnosticContext.Set("RequestHost", httpContext.Request.Host.Value);
                     diagnosticContext.Set("RequestScheme", httpContext.Request.Scheme);
                     diagnosticContext.Set("RemoteIpAddress", httpContext.Connection.RemoteIpAddress);
                 };
             });

            // Placed before static files and routing, so it sees requests before either of them.
            app.UseRequestsProxy();

            if (!_environment.IsProduction())
            {
                app.UseSwagger();
                app.UseSwaggerUI(c =>
                {
                    c.SwaggerEndpoint("/swagger/v1/swagger.json", "NorvoLio API V1");
                    // An empty list of submit methods turns off request submission in the UI,
                    // leaving the docs read-only.
                    c.SupportedSubmitMethods(System.Array.Empty<Swashbuckle.AspNetCore.SwaggerUI.SubmitMethod>());
                });
            }
            app.UseStaticFiles();
            app.UseRouting();

            app.UseNorvoLioServer(_connectionString);

            app.UseHostedServices();

            // These scopes are pushed after request logging, so the request-completed log line is
            // written after they close and does not carry their properties.
            app.UseMiddleware<InstrumentIdentifierLoggingMiddleware>();
            app.UseMiddleware<ClientLoggingMiddleware>();
            app.UseMiddleware<CorrelationIdLoggingMiddleWare>();

            app.UseEndpoints(endpoints =>
             {
                 endpoints.MapControllerRoute(
                     name: "default",
                     pattern: "{controller}/{action=Index}/{id?}");

                 // Both health endpoints run every registered check and use the same UI response
                 // writer.
                 endpoints.MapHealthChecks("/health", new HealthCheckOptions { Predicate = _ => true, ResponseWriter = UIResponseWriter.WriteHealthCheckUIResponse });
                 endpoints.MapHealthChecks("/health/local", new HealthCheckOptions { Predicate = _ => true, ResponseWriter = UIResponseWriter.WriteHealthCheckUIResponse });
             });
        }

        public void ConfigureServices(IServiceCollection services)
        {
            var httpSettings = new HttpSettings();
            // A single timeout value from this section is shared by the common web API setup and
            // the requests proxy.
            _configuration.Bind("HttpSettings", httpSettings);

            services.AddNorvoLioEntities(_connectionString);
            services.AddNorvoLioDataAccessLayer();
            services.AddCommonWebApi(_configuration, httpSettings.TimeoutInSeconds);

            services.AddNorvoLioServer(_configuration, _connectionString);

            services.AddNorvoLioModels(_configuration);
            services.AddNorvoLioBusinessLogic(_configuration);
            services.AddHostedServices();

            services.AddCors(options =>
            {
                options.AddPolicy(CORS_POLICY,
                    policyBuilder => policyBuilder
                        .AllowAnyOrigin()
                        .AllowAnyHeader()
                        .AllowAnyMethod());
            });

            services.Configure<Microsoft.AspNetCore.Mvc.ApiBehaviorOptions>(options =>
            {
                // Invalid model state no longer produces an automatic 400 response, so controllers
                // must check validation results themselves.
                options.SuppressModelStateInvalidFilter = true;
            });

            services
                .AddControllersWithViews()
                .AddNewtonsoftJson(opts =>
                {
                    // JSON output uses camel-case names, ignores reference loops, omits nulls and
                    // writes enums as strings.
                    opts.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
                    opts.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                    opts.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
                    opts.SerializerSettings.Converters.Add(new StringEnumConverter());
                })
                .AddFluentValidation();

            // Requests that give no API version are treated as the default version.
            services.AddApiVersioning(c => c.AssumeDefaultVersionWhenUnspecified = true);

            services.AddRequestsProxy(httpSettings.TimeoutInSeconds);

            var identityServerConfiguration = new IdentityServerConfiguration();
            _configuration.Bind("IdentityServerConfiguration", identityServerConfiguration);

            services.AddHealthChecks()
                .AddDbContextCheck<ApplicationDbContext>()
                .AddCheck<AllocatedMemoryHealthCheck>("allocatedMemory")
                .AddCheck<MasterStatusHealthCheck>("masterStatus")
                .AddIdentityServer(new Uri(identityServerConfiguration.Authority));

            services.AddSwaggerGen(c =>
            {
                var contact = new Microsoft.OpenApi.Models.OpenApiContact() { Email = "devteam@vendor.example", Name = "NorvoLio team" };

                c.SwaggerDoc("v1", new Microsoft.OpenApi.Models.OpenApiInfo { Title = "NorvoLio API", Version = "v1", Contact = contact, Description = "All endpoints require https unless stated otherwise." });

                // When several actions share a route and method, Swagger keeps the first one.
                c.ResolveConflictingActions(apiDescriptions => apiDescriptions.First());
                c.DocumentFilter<SwaggerFilterOutVersions>();
                c.IncludeXmlComments(FilePathResolver.ResolvePath(Assembly.GetExecutingAssembly().GetName().Name + ".xml"));
                c.IncludeXmlComments(FilePathResolver.ResolvePath("Ralsatra.CommonInterfaces.NorvoLio.Models.xml"));
            });

            // Generated URLs are lower-cased.
            services.AddRouting(options => options.LowercaseUrls = true);
        }

        private static void OnStopping(IApplicationBuilder app)
        {
            // Runs from the ApplicationStopping callback registered in Configure.
            app.StopHostedServices();
        }
    }
}
