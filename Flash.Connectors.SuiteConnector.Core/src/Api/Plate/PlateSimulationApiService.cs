/*
 * Serves the plate API from the fake test-case plate list held in the cache instead of a remote
 * service. Queries and lookups match plates by uuid or by the query fields. PostPlateAsync is the
 * only method that changes state: it replaces any plate with the same uuid, fills in a missing
 * uuid, checks the run steps, sets the status, adds the plate and saves the settings to the config
 * file. The lock and unlock calls record nothing. SetPlateBarcodeAsync returns Success without
 * touching any plate. Settings is evaluated anew at each use, so every step of PostPlateAsync
 * fetches it from the cache again.
 */
using Flash.Configuration;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Plate;
using Flash.Connectors.SuiteConnector.Core.Helpers;
using Flash.DataModel.Profile;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Suite;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using System.Linq;

namespace Flash.Connectors.SuiteConnector.Core.Api.Plate
{
    internal class PlateSimulationApiService : IPlateApiService
    {
        private readonly ICacheService _cacheService;
        private readonly IConfigFileSaver _configFileSaver;

        public PlateSimulationApiService(ICacheService cacheService, IConfigFileSaver configFileSaver)
        {
            _cacheService = cacheService;
            _configFileSaver = configFileSaver;
        }

        private FakeTestCasesSettings Settings => _cacheService.GetFakeTestCases();

        public async Task<IReadOnlyList<FlashPlateInfo>> GetPlatesAsync(PlateQueryParameter param)
        {
            // Each filter narrows the result of the previous one, so a plate must match every
            // filter to be returned.
            return Settings.PlateInfos
                .FilterByUuid(param.Uuid)
                .FilterByBarcode(param.Barcode)
                .FilterByName(param.Name)
                .FilterBySourceId(param.SourceId)
                .FilterByStatus(param.Status);
        }

        public async Task<FlashPlateInfo?> GetPlateUuidAsync(string id)
        {
            return Settings.PlateInfos.GetByUuid(id);
        }

        /// <summary>
        /// Returns the stored plate when its uuid is known, otherwise the plate passed in,
        /// unchanged.
        /// </summary>
        public async Task<FlashPlateInfo?> LockPlateAsync(FlashPlateInfo plate)
        {
            var flashPlateInfo = Settings.PlateInfos.GetByUuid(plate.Uuid);
            return flashPlateInfo ?? plate;
        }

        /// <summary>
        /// Same lookup as GetPlateUuidAsync; no lock state is set.
        /// </summary>
        public async Task<FlashPlateInfo?> LockPlateAsync(string id)
        {
            return Settings.PlateInfos.GetByUuid(id);
        }

        public async Task<FlashPlateInfo> PostPlateAsync(FlashPlateInfoParamHelper param)
        {
            var plateInfo = param.GetFlashPlateInfo();

            // The lookup runs before a uuid is generated, and removing any match first makes a
            // repost replace the earlier entry instead of adding a second one.
            var ret = Settings.PlateInfos.GetByUuid(plateInfo.Uuid);
            if (ret != null) Settings.PlateInfos.Remove(ret);

            // Only a null or empty uuid is replaced; a whitespace-only uuid is kept as given.
            if (string.IsNullOrEmpty(plateInfo.Uuid)) plateInfo.Uuid = PlateIdSimulator.Generate();
            var valid = true;
            // Fewer than three run steps marks the plate invalid; for example, a plate with two
            // steps ends up in Error.
            if (plateInfo.DpcrRunSteps == null || plateInfo.DpcrRunSteps.Count < 3) valid = false;
            else
            {
                // Only thermocycle and imaging steps are checked, and any other step type passes.
                // The loop stops at the first empty step.
                foreach (var runStep in plateInfo.DpcrRunSteps)
                {
                    if (runStep is ThermocycleRunStep trs)
                    {
                        if (trs.Cycles == null || !trs.Cycles.Any())
                        {
                            valid = false;
                            break;
                        }
                    }
                    else if (runStep is ImagingRunStep irs)
                    {
                        if (irs.ImagingChannels == null || !irs.ImagingChannels.Any())
                        {
                            valid = false;
                            break;
                        }
                    }
                }
            }

            // Example: three steps where the thermocycle step has no cycles gives Error; three
            // steps with cycles and imaging channels present gives WaitBarcode.
            plateInfo.Status = valid ? FlashPlateStatus.WaitBarcode : FlashPlateStatus.Error;
            // Set to Success even when Status is Error, so the error shows only through Status.
            plateInfo.ErrorStatus = Common.ServiceResponse.ServiceResponseCode.Success;
            Settings.PlateInfos.Add(plateInfo);
            // Persists the settings under the fake test-case key so the added plate is written to
            // the config file.
            _configFileSaver.Save(Settings, ConfigCacheKey.FakeTestCasesSettings);

            return plateInfo;
        }

        /// <summary>
        /// Ignores the id and never changes any plate.
        /// </summary>
        public async Task<Common.ServiceResponse.ServiceResponseCode> UnlockPlateAsync(string id)
        {
            return Common.ServiceResponse.ServiceResponseCode.Success;
        }

        /// <summary>
        /// Ignores the plate and stores no barcode.
        /// </summary>
        public async Task<Common.ServiceResponse.ServiceResponseCode> SetPlateBarcodeAsync(FlashPlateInfo flashPlateInfo)
        {
            return Common.ServiceResponse.ServiceResponseCode.Success;
        }
    }
}
