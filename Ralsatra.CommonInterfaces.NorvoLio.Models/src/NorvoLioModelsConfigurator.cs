/*
 * Registers this library with dependency injection: binds the identity server options, adds
 * AutoMapper with MappingProfile and registers the three user validators. AddNorvoLioModels must
 * run during service setup, before any of these are resolved.
 */
using System.Diagnostics.CodeAnalysis;
using FluentValidation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Validators;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models
{
    [ExcludeFromCodeCoverage]
    public static class NorvoLioModelsConfigurator
    {
        /// <summary>
        /// Adds NorvoLio Models to application.
        /// </summary>
        /// <param name="services">Service collection to be configured.</param>
        /// <param name="configuration">Application configuration.</param>
        public static void AddNorvoLioModels(this IServiceCollection services, IConfiguration configuration)
        {
            // The section key is the class name, so renaming IdentityServerConfiguration changes
            // which configuration section is read.
            services.Configure<IdentityServerConfiguration>(configuration.GetSection(nameof(IdentityServerConfiguration)));
            services.AddAutoMapper(cfg => cfg.AddProfile<MappingProfile>());

            // Transient, so each resolution builds a new validator whose rules are set up in its
            // constructor.
            services.AddTransient<IValidator<MigrationUser>, MigrationUserValidator>();
            services.AddTransient<IValidator<AddableUser>, AddableUserValidator>();
            services.AddTransient<IValidator<UpdateableUser>, UpdateableUserValidator>();
        }
    }
}
