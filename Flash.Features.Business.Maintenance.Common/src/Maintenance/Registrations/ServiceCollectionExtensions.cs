/*
 * Extension methods that register maintenance services on an IServiceCollection, one method per
 * area: servicing, error clearing, self-testing, calibration and roller exchange. Each method only
 * adds service descriptors, so the calls can run in any order, but all of them must run before the
 * service provider is built. Most services are transient, so every resolution gets a new instance.
 * The singletons registered here are shared for the provider's lifetime. Servicing also adds a
 * background worker that the host starts with the application.
 */
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Core.Hand;
using Flash.Features.Business.Maintenance.Calibration.Core.Imager;
using Flash.Features.Business.Maintenance.Calibration.Core.PrimerRoller;
using Flash.Features.Business.Maintenance.Calibration.Core.Thermocycler;
using Flash.Features.Business.Maintenance.Calibration.Core.TransportLock;
using Flash.Features.Business.Maintenance.Common.Maintenance.BackgroundWorkers;
using Flash.Features.Business.Maintenance.Common.Maintenance.Operator;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions;
using Flash.Features.Business.Maintenance.ErrorClearing.Core;
using Flash.Features.Business.Maintenance.ExchangeRoller.Abstractions;
using Flash.Features.Business.Maintenance.ExchangeRoller.Core;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Features.Business.Maintenance.SelfTesting.Core;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Commands;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Commands.PresenceSensorCheckCommand;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Tests.SelfCheck;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Tests.SensorCheck;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;
using Flash.Features.Business.Maintenance.Servicing.Abstractions;
using Flash.Features.Business.Maintenance.Servicing.Core;
using Flash.Features.Business.Maintenance.Servicing.Core.PrimerRoller;
using Flash.Features.Business.Maintenance.Servicing.Core.Thermocycler;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Registrations
{
    [ExcludeFromCodeCoverage]
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Method that used for the service registration for Servicing
        /// </summary>
        /// <param name="services"></param>
        public static void AddServicing(this IServiceCollection services)
        {
            // Singleton: one container instance is shared by every consumer resolved from this
            // provider, unlike the transient registrations that follow, which create a new
            // instance on each resolution.
            services.AddSingleton<IMaintenanceCommandContainer, MaintenanceCommandContainer>();
            services.AddTransient<IMaintenanceCommandEvaluator, MaintenanceCommandEvaluator>();
            services.AddTransient<IMaintenanceCommandNotifier, MaintenanceCommandNotifier>();
            services.AddTransient<IPrimerRollerServicingService, PrimerRollerServicingService>();
            services.AddTransient<IThermocyclerServicingService, ThermocyclerServicingService>();
            services.AddTransient<IServiceOperatorHelper, ServiceOperatorHelper>();
            // ServiceOperator lives as long as the provider, so any transient it takes through its
            // constructor is created once and kept for that whole time.
            services.AddSingleton<IServiceOperator, ServiceOperator>();
            // Registered by concrete type only, so consumers must request ServicingService itself,
            // because no interface resolves to it.
            services.AddSingleton<ServicingService>();

            // AddHostedService registers the worker as a singleton IHostedService that the host
            // starts at application start and stops at shutdown. The worker is added only once
            // even if AddServicing runs twice. The AddSingleton and AddTransient calls above would
            // instead add duplicate entries, and the last one would win.
            services.AddHostedService<HandHomingWorker>();
        }

        /// <summary>
        /// Method that used for the service registration for Error Clearing
        /// </summary>
        /// <param name="services"></param>
        public static void AddErrorClearing(this IServiceCollection services)
        {
            // All three are transient, so each request for the service, notifier or handler builds
            // new objects, and no state carries over between resolutions.
            services.AddTransient<IErrorClearingService, ErrorClearingService>();
            services.AddTransient<IErrorClearingProgressNotifier, ErrorClearingProgressNotifier>();
            services.AddTransient<IErrorClearingRequestHandler, ErrorClearingRequestHandler>();
        }

        /// <summary>
        /// Method that used for the service registration for Self-Testing
        /// </summary>
        /// <param name="services"></param>
        public static void AddSelfTesting(this IServiceCollection services)
        {
            // Every self-testing service is transient, so nothing registered here is shared
            // between resolutions.
            services.AddTransient<IInstrumentTestService, InstrumentTestService>();
            services.AddTransient<ISensorCheckService, SensorCheckService>();
            services.AddTransient<IModulesSelfCheckService, ModulesSelfCheckService>();
            services.AddTransient<IInstrumentTestNotifier, InstrumentTestNotifier>();
            services.AddTransient<ISensorCheckCommandBuilder, SensorCheckCommandBuilder>();
        }

        /// <summary>
        /// Method that used for the service registration for Calibration
        /// </summary>
        /// <param name="services"></param>
        public static void AddCalibrations(this IServiceCollection services)
        {
            // Registered as a singleton by concrete type, so it resolves only as
            // HandTeachingOffsetService. It and the settings service below are the only shared
            // instances among the calibration registrations.
            services.AddSingleton<HandTeachingOffsetService>();
            services.AddSingleton<IHandTeachingSettingsService, HandTeachingSettingsService>();
            services.AddTransient<IThermocyclerCalibrationOutputService, ThermocyclerCalibrationOutputService>();
            services.AddTransient<ITransportLockCalibrationService, TransportLockCalibrationService>();
            services.AddTransient<IHandToModuleCalibrationService, HandToModuleCalibrationService>();
            services.AddTransient<IPrimerFillingCalibrationService, PrimerFillingCalibrationService>();
            services.AddTransient<IPrimerRollCalibrationService, PrimerRollCalibrationService>();
            services.AddTransient<IThermocycleCalibrationService, ThermocycleCalibrationService>();
            services.AddTransient<IImagerCalibrationService, ImagerCalibrationService>();
            services.AddTransient<IHandGripperCalibrationService, HandGripperCalibrationService>();
        }

        /// <summary>
        /// Method that used for the service registration for Exchange Roller
        /// </summary>
        /// <param name="services"></param>
        public static void AddRollerExchanger(this IServiceCollection services)
        {
            // The single roller exchange service is transient, like most registrations here.
            services.AddTransient<IExchangeRollerService, ExchangeRollerService>();
        }
    }
}
