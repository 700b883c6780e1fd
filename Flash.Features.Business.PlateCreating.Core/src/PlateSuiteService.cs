using Flash.Common.ServiceResponse;
using Flash.Common.Services.LoggedUser.Abstractions;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Plate;
using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Suite;
using Flash.Features.Business.HumanMachineInterfaces.Abstractions.LED.Bus;
using Flash.Features.Business.PlateCreating.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateCreating.Core;

/// <summary>
/// Plate calls to the Suite through the connector; a Suite that cannot be reached gives
/// CloudServiceIsNotConnected instead of an exception.
/// </summary>
public class PlateSuiteService : IPlateSuiteService
{
    private readonly IPlateApiService _plateApiService;
    private readonly ILoggedUserService _loggedUserService;
    private readonly IFlashPlateInfoRepository _flashPlateInfoRepository;
    private readonly IFlashPlateUpdateNotifier _flashPlateUpdateNotifier;
    private readonly IMessageBus _messageBus;
    private readonly IServiceProvider _serviceProvider;
    private readonly ICSWLogger _logger;

    public PlateSuiteService(
        IPlateApiService plateApiService,
        ILoggedUserService loggedUserService,
        IFlashPlateInfoRepository flashPlateInfoRepository,
        IFlashPlateUpdateNotifier flashPlateUpdateNotifier,
        IMessageBus messageBus,
        IServiceProvider serviceProvider,
        ICSWLogger logger)
    {
        _plateApiService = plateApiService;
        _loggedUserService = loggedUserService;
        _flashPlateInfoRepository = flashPlateInfoRepository;
        _flashPlateUpdateNotifier = flashPlateUpdateNotifier;
        _messageBus = messageBus;
        _serviceProvider = serviceProvider;
        _logger = logger;
    }

    public async Task TryLinkPlateToSuite(IPlate plate)
    {
        // IPlateService uses this service too: resolved here, when the plate arrives, not in the constructor.
        var plateService = _serviceProvider.GetRequiredService<IPlateService>();
        // A plate with no labware definition can't be given tasks: it keeps its error (PlateDefinitionNotFound) at its slot, unlinked.
        var plateInfo = plate.PlateInfo.MicroplateReference is null
            ? new FlashPlateInfo { Barcode = plate.PlateInfo.Barcode, ErrorStatus = plate.ErrorStatus, DpcrRunSteps = new List<RunStepBase>() }
            : await plateService.GetPlateInfo(plate);
        plateInfo.PlateStatus = plate.ExecutionState;
        plateInfo.RunPriority = plate.PlateInfo.Priority;

        var position = plate.InitialPosition;
        _logger.LogInfo($"Plate {plate.PlateInfo.Barcode} at {position}: linked to the Suite with {plateInfo.ErrorStatus}, uuid '{plateInfo.Uuid}'.");
        _flashPlateInfoRepository.UpdatePlateInfoByLocalization(position.Module.ID, position.DrawerSlot, plateInfo);
        await _flashPlateUpdateNotifier.NotifyUpdatePlateAt(position.Module.ID, position.DrawerSlot, plateInfo);
        await _messageBus.PublishRequest(new LedEventRequest(position, plate.ExecutionState, plateInfo.ErrorStatus));
    }

    public async Task<(FlashPlateInfo? PlateInfo, ServiceResponseCode ResponseCode)> GetPlateInfoFromSuite(string barcode)
    {
        try
        {
            var plates = await _plateApiService.GetPlatesAsync(new PlateQueryParameter { Barcode = barcode });
            var plate = plates?.FirstOrDefault(p => string.Equals(p.Barcode, barcode, StringComparison.OrdinalIgnoreCase));
            return plate is null
                ? (null, ServiceResponseCode.BarcodeNotFound)
                : (plate, ServiceResponseCode.Success);
        }
        catch (Exception e)
        {
            _logger.LogError($"Unable to get plate {barcode} from the Suite.", e);
            return (null, ServiceResponseCode.CloudServiceIsNotConnected);
        }
    }

    public async Task<FlashPlateInfo> TryGetPlateLockAsync(FlashPlateInfo plate)
    {
        try
        {
            return await _plateApiService.LockPlateAsync(plate);
        }
        catch (Exception e)
        {
            _logger.LogError($"Unable to lock plate {plate.Uuid} in the Suite.", e);
            plate.ErrorStatus = ServiceResponseCode.CloudServiceIsNotConnected;
            return plate;
        }
    }

    public async Task PostPlate(FlashPlateInfo plate)
    {
        var posted = await PostPlateAsync(plate);
        if (posted.ErrorStatus != ServiceResponseCode.Success)
        {
            _logger.LogWarn($"Post of plate {plate.Uuid} to the Suite answered {posted.ErrorStatus}.");
        }
    }

    public async Task<FlashPlateInfo> PostPlateAsync(FlashPlateInfo plate)
    {
        try
        {
            var json = JsonConvert.SerializeObject(plate);
            return await _plateApiService.PostPlateAsync(new FlashPlateInfoParamHelper(json, _loggedUserService.UserName));
        }
        catch (Exception e)
        {
            _logger.LogError($"Unable to post plate {plate.Barcode} to the Suite.", e);
            return new FlashPlateInfo { Barcode = plate.Barcode, ErrorStatus = ServiceResponseCode.CloudServiceIsNotConnected };
        }
    }
}
