/*
 * Turns raw HTTP responses from the suite's plate endpoints into FlashPlateInfo objects and then
 * completes them. An empty body or the literal "null" yields null; otherwise the JSON is
 * deserialized, plate owners get names from the user service (for list and lock results), and
 * imaging run steps get display order, channel names and a reference channel filled from the
 * instrument's imaging feature. The list and single-plate reads check the status code and wrap
 * parse failures in ServiceResponseException, while the lock and post conversions rethrow them
 * unchanged. The imaging feature is chosen once, in the constructor, from the plex type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flash.Common.Instrument;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Configuration;
using Flash.DataModel.Converters;
using Flash.Connectors.SuiteConnector.Abstractions.Dtos.Exceptions;
using Flash.Connectors.SuiteConnector.Core.Client;
using Flash.DataModel.Profile;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Suite;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Common.ServiceResponse;
using Talbetra.Flash.Common.Logger;
using Newtonsoft.Json;

namespace Flash.Connectors.SuiteConnector.Core.Api.Plate
{
    internal class PlatesApiServiceResponseConverter : IPlatesApiServiceResponseConverter
    {
        private readonly ICSWLogger _logger;
        private readonly IUserService _norvoLioUserService;
        private readonly ImagingFeature _imagingFeature;

        public PlatesApiServiceResponseConverter(ICSWLogger logger, IUserService norvoLioUserService, IHardwareInfo hardwareInfo)
        {
            _logger = logger;
            _norvoLioUserService = norvoLioUserService;
            // Five-plex instruments use the FivePlex imaging feature; every other plex type uses
            // the TwoPlex one.
            _imagingFeature = hardwareInfo.InstrumentSettings.PlexType == PlexType.FivePlex
                ? hardwareInfo.SystemFeature.FivePlex.ImagingFeature
                : hardwareInfo.SystemFeature.TwoPlex.ImagingFeature;
        }

        public async Task<IReadOnlyList<FlashPlateInfo>> GetPlatesConvertResultAsync(CommonHttpResponse<string> response)
        {
            if (response.IsSuccessStatusCode)
            {
                if (IsRawContentEmpty(response))
                {
                    // Callers get null, not an empty list, for an empty body.
                    return null;
                }

                _logger.LogDebug("Response payload : \n" + response.RawContent);
                IReadOnlyList<FlashPlateInfo> plates;
                try
                {
                    // Unlike the single-plate conversions, no ThermocycleProfileStepConverter is
                    // passed to the list deserialization.
                    plates = JsonConvert.DeserializeObject<List<FlashPlateInfo>>(response.RawContent);

                    if (plates != null)
                    {
                        foreach (var plateInfo in plates)
                        {
                            // Owners are looked up one at a time for each plate. A failed lookup
                            // only blanks that owner's name, but any other exception in this loop
                            // becomes a ServiceResponseException.
                            await EnrichPlateOwners(plateInfo);
                            FillMissingImagingData(plateInfo);
                        }
                    }
                }
                catch (Exception e)
                {
                    _logger.LogException("While trying to parse:\n" + response.RawContent, e);
                    throw new ServiceResponseException(e.Message, ServiceResponseCode.InvalidResponseFromSoftwareSuite);
                }

                return plates;
            }

            // A non-success status is rejected without parsing the body, and the status code text
            // becomes the message.
            throw new ServiceResponseException(response.StatusCode.ToString(), ServiceResponseCode.InvalidResponseFromSoftwareSuite);
        }

        public FlashPlateInfo GetPlateUuidConvertResult(CommonHttpResponse<string> response)
        {
            if (response.IsSuccessStatusCode)
            {
                if (IsRawContentEmpty(response))
                {
                    return null;
                }

                try
                {
                    _logger.LogDebug("Response payload : \n" + response.RawContent);
                    FlashPlateInfo plateInfo = JsonConvert.DeserializeObject<FlashPlateInfo>(response.RawContent, new ThermocycleProfileStepConverter());

                    if (plateInfo != null)
                    {
                        FillMissingImagingData(plateInfo);
                    }

                    return plateInfo;
                }
                catch (Exception ex)
                {
                    _logger.LogException("While trying to parse:\n" + response.RawContent, ex);
                    throw new ServiceResponseException(ex.Message, ServiceResponseCode.InvalidResponseFromSoftwareSuite);
                }
            }

            throw new ServiceResponseException(response.StatusCode.ToString(), ServiceResponseCode.InvalidResponseFromSoftwareSuite);
        }

        public async Task<FlashPlateInfo> LockUnlockConvertResultAsync(CommonHttpResponse<string> response)
        {
            // There is no status check here; the body alone decides, and the caller inspects the
            // status code afterwards.
            if (IsRawContentEmpty(response))
            {
                return null;
            }

            _logger.LogDebug("Response payload : \n" + response.RawContent);
            // Detects an HTML page in place of JSON by searching the text case-insensitively; in
            // "<!DOCTYPE html>" it is found at index 2. Such a body raises RedirectedWebException,
            // which PlateApiService handles.
            var isRedirected = response.RawContent.IndexOf("doctype html", StringComparison.OrdinalIgnoreCase) > 0;
            if (isRedirected)
            {
                throw new RedirectedWebException(nameof(PlateApiService));
            }

            try
            {
                var flashPlateInfo = JsonConvert.DeserializeObject<FlashPlateInfo>(response.RawContent, new ThermocycleProfileStepConverter());

                if (flashPlateInfo != null)
                {
                    await EnrichPlateOwners(flashPlateInfo);
                    FillMissingImagingData(flashPlateInfo);
                }

                return flashPlateInfo;
            }
            catch (Exception ex)
            {
                _logger.LogException("While trying to parse:\n" + response.RawContent, ex);
                // Parse errors are rethrown as they are, unlike the read conversions, which wrap
                // them.
                throw;
            }
        }

        public FlashPlateInfo PostPlateConvertResult(CommonHttpResponse<string> response)
        {
            if (IsRawContentEmpty(response))
            {
                return null;
            }

            _logger.LogDebug("Response payload : \n" + response.RawContent);
            try
            {
                var plateInfo = JsonConvert.DeserializeObject<FlashPlateInfo>(response.RawContent, new ThermocycleProfileStepConverter());

                if (plateInfo != null)
                {
                    FillMissingImagingData(plateInfo);
                }

                return plateInfo;
            }
            catch (Exception ex)
            {
                _logger.LogException("While trying to parse:\n" + response.RawContent, ex);
                throw;
            }
        }

        private async Task EnrichPlateOwners(FlashPlateInfo flashPlateInfo)
        {
            foreach (var plateOwner in flashPlateInfo.PlateOwners)
            {
                try
                {
                    var user = await _norvoLioUserService.GetUserAsync(plateOwner.UserId);
                    // A null user or a null user name leaves the owner with an empty name instead
                    // of null.
                    plateOwner.Name = user?.UserName ?? string.Empty;
                }
                catch (Exception ex)
                {
                    _logger.LogException(
                        "Failed to assign the plate owner. " +
                        $"UserId: {plateOwner.UserId} " +
                        $"Plate barcode: {flashPlateInfo.Barcode}", ex);

                    plateOwner.Name = string.Empty;
                }
            }
        }

        private bool IsRawContentEmpty(CommonHttpResponse<string> response)
        {
            // The literal JSON null counts as empty, so such bodies return null before
            // deserialization, with a warning that shows the content between arrows.
            if (string.IsNullOrEmpty(response.RawContent) || response.RawContent.CompareTo("null") == 0)
            {
                _logger.LogWarn($"Response payload is empty. StatusCode:{response.StatusCode}, Content:\n ->{response.RawContent}<- ");

                return true;
            }

            return false;
        }

        private void FillMissingImagingData(FlashPlateInfo plateData)
        {
            foreach (var runStep in plateData.DpcrRunSteps)
            {
                if (runStep is ImagingRunStep stepImaging)
                {
                    FillReferenceChannelDataFromSystemFeature(stepImaging);

                    // Channels with DisplayOrder 0 get consecutive numbers from 1 in list order,
                    // and channels with an explicit order keep it; e.g. orders [0, 3, 0] become
                    // [1, 3, 2].
                    var displayOrderCounter = 1;
                    foreach (var imagingChannel in stepImaging.ImagingChannels)
                    {
                        if (imagingChannel.DisplayOrder == 0)
                        {
                            imagingChannel.DisplayOrder = displayOrderCounter++;
                        }

                        FillImagingChannelDataFromSystemFeature(imagingChannel);
                    }

                    // Sorting by ascending DisplayOrder puts the example above in the order 1, 2,
                    // 3, so the third channel moves before the second.
                    stepImaging.ImagingChannels.Sort((channel1, channel2) => channel1.DisplayOrder.CompareTo(channel2.DisplayOrder));
                }
            }
        }

        private void FillImagingChannelDataFromSystemFeature(ImagingChannel imagingChannel)
        {
            // Only channels with both filters valid are named, using the first system filter with
            // the same LED and camera pair; with no match the existing name stays.
            if (imagingChannel.CameraFilter != OpticalFilter.Invalid && imagingChannel.LedFilter != OpticalFilter.Invalid)
            {
                var systemFilter = _imagingFeature.AvailableImagingFilters.FirstOrDefault(f => f.LedFilter == imagingChannel.LedFilter && f.CameraFilter == imagingChannel.CameraFilter);
                if (systemFilter != null)
                {
                    imagingChannel.Name = systemFilter.FilterName;
                }
            }
        }

        private void FillReferenceChannelDataFromSystemFeature(ImagingRunStep imagingRunStep)
        {
            ReferenceFilterDefinition referenceFilter;
            // An empty reference name defaults to the filter named "REF1" if the instrument has
            // one. A name not among the available filters is left unchanged, and a matching name
            // is rewritten to the same string, so in practice only the empty case changes the
            // value.
            if (string.IsNullOrEmpty(imagingRunStep.ReferenceChannelName))
            {
                referenceFilter = _imagingFeature.AvailableReferenceFilters.FirstOrDefault(f => f.FilterName == "REF1");
            }
            else
            {
                referenceFilter = _imagingFeature.AvailableReferenceFilters.FirstOrDefault(f => f.FilterName == imagingRunStep.ReferenceChannelName);
            }

            if (referenceFilter != null)
            {
                imagingRunStep.ReferenceChannelName = referenceFilter.FilterName;
            }
        }
    }
}
