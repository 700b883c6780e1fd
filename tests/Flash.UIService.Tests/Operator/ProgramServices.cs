using AuditTrail.Registrations;
using Flash.Common.Services.Registrations;
using Flash.Connectors.SuiteConnector.Registrations;
using Flash.Driver;
using Flash.Feature.LowLevel.FileWatcher.Registrations;
using Flash.Feature.LowLevel.InstrumentRegistration.Registrations;
using Flash.Feature.LowLevel.SuiteSynchronization.Registrations;
using Flash.Features.Business.DataBackup.Registrations;
using Flash.Features.Business.HardwareStatistics.Registrations;
using Flash.Features.Business.HumanMachineInterfaces.Registrations;
using Flash.Features.Business.InternalReporting.Registrations;
using Flash.Features.Business.Maintenance.Common.Maintenance.Registrations;
using Flash.Features.Business.LabwareFiles.Registrations;
using Flash.Features.Business.NetworkConfigurator.Registrations;
using Flash.Features.Business.PlateCreating.Registrations;
using Flash.Features.Business.PlateProcessing.Registrations;
using Flash.Features.Business.PlateSchedule.Registrations;
using Flash.Features.Business.ResourcesAvailability.Registrations;
using Flash.Features.Business.SoftwareUpdate.Registrations;
using Flash.Features.Business.SuiteConnectionConfigurator.Registrations;
using Flash.Features.Business.SupportPackages.Registrations;
using Flash.Features.Business.SystemSettingsManager.Registrations;
using Flash.Features.Business.TaskRunTimeEstimators.Registrations;
using Flash.Features.Business.TemporaryDataCleaners.Registrations;
using Flash.Features.Debugging.ModuleDebugInfoDump;
using Flash.Features.LowLevel.ApplicationLifecycle.Registrations;
using Flash.Features.LowLevel.AutoFocus.Registrations;
using Flash.Features.LowLevel.FirmwareUpdate.Registrations;
using Flash.Features.LowLevel.HardcodedUsers.Registrations;
using Flash.Features.LowLevel.IdentitySeeders.Registrations;
using Flash.Features.LowLevel.ImagingPosition.Registrations;
using Flash.Features.LowLevel.InstrumentBuilder.Registrations;
using Flash.Features.LowLevel.Logging.Registrations;
using Flash.Features.LowLevel.PlateOwnership.Registrations;
using Flash.Features.LowLevel.SuiteConnectionTesting.Registrations;
using Flash.Features.LowLevel.SystemWatchdog.Registrations;
using Flash.Features.LowLevel.TimeSynchronization.Registrations;
using Flash.Infrastructure.DeviceAdapters.Registrations;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;
using Flash.Infrastructure.Messaging.Registrations;
using Flash.Module.ThermoCycler;
using Flash.NorvoLio.Client;
using Flash.Storages.Entities.Configuration;
using Flash.Storages.Registrations;
using Microsoft.Extensions.DependencyInjection;
using SignalRMessaging.Registrations;

namespace Flash.UIService.Tests.Operator;

/// <summary>
/// The registrations Program.cs makes, in its order, and the SignalR services.
/// </summary>
internal static class ProgramServices
{
    public static IServiceCollection Add(IServiceCollection services)
    {
        services.AddMemoryCache();
        services.AddFileWatcher();
        services.AddResourcesAvailability();
        services.AddCswLogging();
        services.AddFlashCommonServices();
        services.AddInstrumentBuilderRegistration();
        services.AddHumanComputerInterfaces();
        services.AddCacheService();
        services.ConfigureFlashEntitiesServices();
        services.AddModulesStatistics();
        services.ConfigureFlashDriverServices();
        services.AddDeviceAdapters();
        services.AddSuiteSynchronizerWorker();
        services.ConfigureNorvoLioServices();
        services.AddInstrumentRegistration();
        services.AddSuiteConnectionConfigurator();
        services.AddNetworkConfigurator();
        services.AddIdentitySeeders();
        services.AddHardcodedUsers();
        services.AddSuiteConnectionTesting();
        services.AddSuiteConnector();
        services.AddSoftwareUpdate();
        services.AddDataBackup();
        services.AddLabwareFiles();
        services.AddSupportPackages();
        services.AddFirmwareUpdate();
        services.AddTaskRunTimeEstimators();
        services.AddTemporaryDataCleaners();
        services.AddTimeSynchronization();
        services.AddSystemWatchdog();
        services.AddImagingPositionFeature();
        services.AddPlateSchedule();
        services.AddPlateStore();
        services.AddPlateCreatingFeature();
        services.AddPlateProcessingFeature();
        services.AddAuditTrail();
        services.AddAutoFocus();
        services.AddSelfTesting();
        services.ConfigureFlashOperatorServices();
        services.AddApplicationLifecycleHandlers();
        services.AddMessaging();
        services.AddServicing();
        services.AddErrorClearing();
        services.AddCalibrations();
        services.AddRollerExchanger();
        services.AddMicroplateStore();
        services.ConfigureFlashModuleThermocyclerServices();
        services.AddSystemSettingsManagers();
        services.AddInternalReportingServices();
        services.AddModuleDebugInfoDumper();
        services.AddSingleton<Redbus.Interfaces.IEventBus>(RedbusMessageBus.Instance.EventBus);
        services.AddPlateOwnership();
        services.AddLogging();
        services.AddSignalServices();
        return services;
    }
}
