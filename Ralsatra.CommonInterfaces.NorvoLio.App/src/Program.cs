/*
 * Starts the service: it resolves layered JSON configuration files, checks that both HTTPS
 * certificates load, then builds a generic host that runs as a service with Serilog and Kestrel.
 * Main calls CreateHostBuilder, which stores the merged configuration in the static
 * _configurationRoot. If startup or the running host throws, Main uses that configuration to build
 * a one-off logger for the fatal error. If configuration was never built, Main writes to standard
 * error instead. ConfigureLogger serves both the host's logger and that fatal-error logger, so
 * both write to the same SQLCipher sink.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Logging;
using Microsoft.Rest;
using Ralsatra.CI.Serilog.Sinks.SQLCipher;
using Ralsatra.CommonInterfaces.Common.Extensions;
using Ralsatra.CommonInterfaces.Common.Helpers;
using Ralsatra.CommonInterfaces.Common.Models.Options;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Auth;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer;
using Ralsatra.CommonInterfaces.NorvoLio.Entities;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;
using Serilog;
using Serilog.AspNetCore;
using Serilog.Events;
using Serilog.Settings.Configuration;

namespace Ralsatra.CommonInterfaces.NorvoLio.App
{
    [ExcludeFromCodeCoverage]
    public static class Program
    {
        /// <summary>
        /// Null until CreateHostBuilder assigns it, and Main's catch block relies on that null to
        /// tell whether a configured logger can be built.
        /// </summary>
        private static IConfigurationRoot _configurationRoot;
        /// <summary>
        /// {0} is the environment name from EnvironmentHelper; CONFIGURATION_OS_PLATFORM_FILE adds
        /// the OS platform value as {1}.
        /// </summary>
        private const string CONFIGURATION_ENV_FILE = "appsettings.{0}.json";
        private const string CONFIGURATION_FILE = "appsettings.json";
        private const string CONFIGURATION_OS_PLATFORM_FILE = "appsettings.{0}.{1}.json";

        public static void Main(string[] args)
        {
            // Declared outside the try block so the finally block can dispose a logger that only
            // the catch path creates.
            Serilog.Core.Logger logger = null;

            try
            {
                CreateHostBuilder(args)
                    .Build()
                    .Run();
            }
            catch (Exception ex)
            {
                // An exception thrown before GetConfigurationRoot returns leaves no sink settings,
                // so the error can only go to the console.
                if (_configurationRoot == null)
                {
                    Console.Error.WriteLine($"NorvoLio terminated unexpectedly with exception: {ex}");
                    return;
                }

                var configuration =
                    new LoggerConfiguration();

                ConfigureLogger(configuration, _configurationRoot);

                logger = configuration.CreateLogger();
                logger.Fatal(ex, "NorvoLio terminated unexpectedly with exception");
            }
            finally
            {
                // Flushes Serilog's static Log and then disposes the local fatal-error logger, so
                // the fatal event is written to its sink before the process exits.
                Serilog.Log.CloseAndFlush();
                logger?.Dispose();
            }
        }

        private static IHostBuilder CreateHostBuilder(string[] args)
        {
            Console.ForegroundColor = ConsoleColor.Blue;

            // The base file is only reported when it resolves, but it is passed to
            // GetConfigurationRoot even when empty.
            var configFile = FilePathResolver.ResolvePath(CONFIGURATION_FILE);
            if (!string.IsNullOrEmpty(configFile))
            {
                Console.WriteLine($"Configuration file path resolved as {configFile}");
            }

            var environmentName = EnvironmentHelper.GetEnvironmentName();
            Console.WriteLine($"Current environment: {environmentName}");

            // Optional overlay files, added in order: the environment file first, then the
            // environment-and-platform file, each only if it resolves.
            var configurationFiles = new List<string>();

            var configEnvFile = FilePathResolver.ResolvePath(string.Format(CONFIGURATION_ENV_FILE, environmentName));
            if (!string.IsNullOrEmpty(configEnvFile))
            {
                configurationFiles.Add(configEnvFile);
                Console.WriteLine($"Configuration environment file path resolved as {configEnvFile}");
            }

            var operatingSystemPlatform = EnvironmentHelper.GetOsPlatform();
            var configOsPlatformFile =
                FilePathResolver.ResolvePath(string.Format(
                    CONFIGURATION_OS_PLATFORM_FILE, environmentName, operatingSystemPlatform));

            if (!string.IsNullOrEmpty(configOsPlatformFile))
            {
                configurationFiles.Add(configOsPlatformFile);
                Console.WriteLine($"Configuration os platform specific file path resolved as {configOsPlatformFile}");
            }

            // Once this is assigned, any later failure, including a certificate check or a host
            // error, is logged through ConfigureLogger rather than the console.
            _configurationRoot = SettingsLoader.GetConfigurationRoot(configFile, configurationFiles, args);

            var hostingSettings = SettingsLoader.Load<HostingSettings>(_configurationRoot);

            Console.WriteLine("Hosting settings loaded, building the app");

            // Throws ValidationException if either certificate fails to load, so the host is never
            // built without them.
            ValidateCertificates(hostingSettings);

            Console.ResetColor();

            // Personal data in identity-model log messages is shown only in the Development
            // environment.
            IdentityModelEventSource.ShowPII = environmentName == Environments.Development;

            return Host.CreateDefaultBuilder(args)
                .AsAService()
                .ConfigureAppConfiguration((builder) =>
                {
                    // Clears the default sources added by CreateDefaultBuilder, so the host reads
                    // only the configuration merged above.
                    builder.Sources.Clear();
                    builder.AddConfiguration(_configurationRoot);
                })
                .UseSerilog((_, _, loggerConfiguration) =>
                    {
                        ConfigureLogger(loggerConfiguration, _configurationRoot);
                    }
                )
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder
                        .UseStartup<Startup>()
                        .UseKestrel(options =>
                        {
                            // The Development flag is passed through, and
                            // ClientCertificateMode.NoCertificate means clients are not asked for
                            // certificates.
                            KestrelConfigurator.SetupKestrel(
                                options,
                                hostingSettings,
                                environmentName == Environments.Development,
                                ClientCertificateMode.NoCertificate);
                        });
                });
        }

        private static void ValidateCertificates(HostingSettings hostingSettings)
        {
            CheckCertificate(hostingSettings.ServerCertificate, "HTTPS Server Certificate");
            CheckCertificate(hostingSettings.RootCACertificate, "HTTPS CA Certificate");
        }

        private static void CheckCertificate(CertificateLocation certLocation, string message)
        {
            Console.WriteLine($"Loading {message}");

            // The certificate is loaded only to check that it is non-null and is disposed right
            // after.
            var certificate = Common.Helpers.CertificateLoader.Load(certLocation);
            if (certificate == null)
            {
                throw new ValidationException($"{message} is null");
            }

            certificate.Dispose();
        }

        private static void ConfigureLogger(LoggerConfiguration loggerConfiguration, IConfiguration configuration)
        {
            // GetValue<int> yields 0 for a missing key; writeInterval is in seconds and becomes
            // milliseconds below, for example 5 gives 5000.
            var batchSize = configuration.GetValue<int>("SQLCipherSink:batchSize");
            var writeInterval = configuration.GetValue<int>("SQLCipherSink:writeInterval");

            // The filter drops an event only when it is a Warning and some property's text
            // contains the OpenID discovery path; events at every other level pass through.
            loggerConfiguration.ReadFrom.Configuration(configuration)
                .Filter.ByExcluding(c => c.Properties.Any(p => p.Value.ToString().Contains(".well-known/openid-configuration"))
                                         && c.Level == LogEventLevel.Warning)
                .Enrich.FromLogContext()
                .WriteTo.SQLCipher(NorvoLioDataAccessLayerConfigurator.GetConnectionString(configuration),
                    "Logs", batchSize, (int)TimeSpan.FromSeconds(writeInterval).TotalMilliseconds, "ClientId");
        }
    }
}
