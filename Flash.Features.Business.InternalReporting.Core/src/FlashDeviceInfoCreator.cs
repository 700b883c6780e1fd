/*
 * Builds a snapshot of the instrument for internal reporting from LAN info, whether a primary
 * removable disk is present, the current error notifications, the status of each module, free disk
 * space for all plates and the system settings, and packs them into a FlashDeviceInfo. Create
 * wraps the work so that any exception is logged and turns into a null result instead of
 * propagating. Modules are numbered one after another in a fixed order, and each module's type,
 * name, error code and status are mapped to plain strings for the response.
 */
namespace Flash.Features.Business.InternalReporting.Core
{
    using System;
    using System.Collections.Generic;
    using Common.Services.RemovableDisk.Abstractions;
    using Common.ServiceResponse;
    using DataModel;
    using DataModel.Modules;
    using DataModel.Service;
    using Features.Business.InternalReporting.Abstractions;
    using Features.Business.NetworkConfigurator.Abstractions;
    using Features.Business.ResourcesAvailability.Abstractions;
    using Features.Business.SystemSettingsManager.Abstractions;
    using Features.LowLevel.HardcodedUsers.Abstractions;
    using Talbetra.Flash.Common.Logger;
    using Module.Common.States;
    using Module.Drawer;
    using Module.Thermocycler;

    public sealed class FlashDeviceInfoCreator : IFlashDeviceInfoCreator
    {
        private readonly ICSWLogger _logger;
        private readonly INetworkService _networkService;
        private readonly IResourcesAvailabilityChecker _resourcesAvailabilityChecker;
        private readonly IFlashErrorNotification _flashErrorNotification;
        private readonly IHardcodedUsersProvider _hardcodedUsersProvider;
        private readonly IRemovableDiskService _removableDiskService;
        private readonly ISystemSettingsReader _systemSettingsReader;
        private readonly Common.Services.HardwareInfo.Abstractions.IHardwareInfo _hardwareInfo;

        public FlashDeviceInfoCreator(
            Common.Services.HardwareInfo.Abstractions.IHardwareInfo hardwareInfo,
            IFlashErrorNotification flashErrorNotification,
            IRemovableDiskService removableDiskService,
            IHardcodedUsersProvider hardcodedUsersProvider,
            IResourcesAvailabilityChecker resourcesAvailabilityChecker,
            ISystemSettingsReader systemSettingsReader,
            ICSWLogger logger,
            INetworkService networkService)
        {
            logger.LogInfo("Creating new instance of FlashDeviceInfoCreator.");
            _logger = logger;
            _networkService = networkService;
            _hardwareInfo = hardwareInfo;
            _flashErrorNotification = flashErrorNotification;
            _removableDiskService = removableDiskService;
            _hardcodedUsersProvider = hardcodedUsersProvider;
            _resourcesAvailabilityChecker = resourcesAvailabilityChecker;
            _systemSettingsReader = systemSettingsReader;
        }

        /// <summary>
        /// Callers must handle null: an exception from any of the injected services while gathering
        /// data is logged, and the method returns null rather than a partial snapshot.
        /// </summary>
        public FlashDeviceInfo? Create()
        {
            try
            {
                return CreateImpl();
            }
            catch (Exception ex)
            {
                _logger.LogException("During preparing device information exception was thrown: ", ex);
            }

            return null;
        }

        /// <summary>
        /// Passes straight through to the hardcoded users provider, adding no caching or error
        /// handling.
        /// </summary>
        public HardcodedUserInfo GetHardcodedUserInfo()
        {
            return _hardcodedUsersProvider.GetHardcodedUserInfo();
        }

        private FlashDeviceInfo CreateImpl()
        {
            // LanInfo is nullable, and a null value is stored as is in the resulting FlashInfo.
            LanInfo? networkLanInfo = _networkService.GetLanInfo();

            // Only the primary removable disk is checked, and it counts as connected when the
            // service returns a non-null disk.
            bool removableDiskIsConnected = _removableDiskService.GetPrimaryRemovableDisk() != null;
            var isoErrorStatus = _flashErrorNotification.GetErrorNotification();

            List<FlashModuleInfo> modulesInfo = new List<FlashModuleInfo>();
            // Module numbers start at 1 and follow list order: drawers first, then hand, barcode
            // scanner, primer roller, every thermocycler, and the imager last. For example, with 2
            // drawers and 3 thermocyclers this gives drawers 1-2, hand 3, scanner 4, roller 5,
            // thermocyclers 6-8 and imager 9.
            var moduleId = 1;

            foreach (var module in _hardwareInfo.DrawerModules)
            {
                // Drawers report their raw state name through ToString rather than the
                // Faulted/Run/Idle mapping, and they are the only modules that pass per-slot error
                // codes.
                modulesInfo.Add(BuildModuleInfo(moduleId++, module, module.CurrentState.ToString(), module.SlotsErrorCode));
            }

            modulesInfo.Add(BuildModuleInfo(
                moduleId++,
                _hardwareInfo.HandModule,
                ModuleStateToResponseString(_hardwareInfo.HandModule)));

            modulesInfo.Add(BuildModuleInfo(
                moduleId++,
                _hardwareInfo.BarcodeScannerModule,
                ModuleStateToResponseString(_hardwareInfo.BarcodeScannerModule)));

            modulesInfo.Add(BuildModuleInfo(
                moduleId++,
                _hardwareInfo.PrimerRollerModule,
                ModuleStateToResponseString(_hardwareInfo.PrimerRollerModule)));

            foreach (var module in _hardwareInfo.ThermoCyclerModules)
            {
                modulesInfo.Add(BuildModuleInfo(moduleId++, module, ModuleStateToResponseString(module)));
            }

            // The imager is numbered last, so moduleId is used without a further increment.
            modulesInfo.Add(BuildModuleInfo(
                moduleId,
                _hardwareInfo.ImagerModule,
                ModuleStateToResponseString(_hardwareInfo.ImagerModule)));

            var flashInfo = new FlashInfo
            {
                FlashModuleInfo = modulesInfo,
                StorageHasEnoughSpace = _resourcesAvailabilityChecker.HasFreeDiskSpaceToRunAllPlates(),
                RemovableDiskConnected = removableDiskIsConnected,
                LanInfo = networkLanInfo
            };
            var systemSettingsInfo = _systemSettingsReader.GetSettings();
            return new FlashDeviceInfo(flashInfo, isoErrorStatus, systemSettingsInfo);
        }

        /// <summary>
        /// A null slot error list is replaced by an empty array, so SlotsErrorCode in the result is
        /// never null.
        /// </summary>
        private static FlashModuleInfo BuildModuleInfo(
            int moduleInfoId,
            IModule module,
            string status,
            IEnumerable<ServiceResponseCode>? slotsErrorCode = null)
        {
            return new FlashModuleInfo
            {
                Id = module.ID,
                ModuleNumber = moduleInfoId,
                Status = status,
                Type = ModuleTypeToResponseString(module.ModuleType),
                Name = module.Name,
                ErrorCode = module.ErrorCode,
                SlotsErrorCode = slotsErrorCode ?? Array.Empty<ServiceResponseCode>()
            };
        }

        /// <summary>
        /// Any module type not listed below yields an empty string rather than an exception.
        /// </summary>
        private static string ModuleTypeToResponseString(ModuleType type)
        {
            switch (type)
            {
                case ModuleType.V2PlateShuttleModule:
                    return "V2PlateShuttleModule";

                case ModuleType.FlashPrimerRollerModule:
                    return "FlashPrimerRollerModule";

                case ModuleType.V2ThermoCyclerModule:
                    return "V2ThermoCyclerModule";

                case ModuleType.V2ImagerModule:
                    return "V2ImagerModule";

                case ModuleType.V2PsrModule:
                    return "V2PsrModule";

                case ModuleType.FlashBarcodeScannerModule:
                    return "FlashBarcodeScannerModule";

                default:
                    return string.Empty;
            }
        }

        private static string ModuleStateToResponseString(IModule module)
        {
            // Faulted takes priority over Booked, so a faulted module that is booked still reports
            // "Faulted". Otherwise a booked module reports "Run" and any other module reports
            // "Idle".
            return module.IsFaulted ? "Faulted" : module.Booked ? "Run" : "Idle";
        }
    }
}
