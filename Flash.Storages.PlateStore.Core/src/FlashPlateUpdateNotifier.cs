/*
 * Writes plate changes to the repository, then publishes a position message on the message bus so
 * handlers can refresh that slot. Time estimates skip the repository and go straight out as a
 * SignalR payload. Each update method awaits the publish only after the repository write, so
 * handlers read the new state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flash.DataModel.Suite;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Messages;
using Flash.Infrastructure.SignalRMessaging.Abstractions;
using Flash.Infrastructure.SignalRMessaging.Abstractions.Models;
using Flash.Storages.PlateStore.Abstractions;

namespace Flash.Storages.PlateStore.Core;

/// <inheritdoc />
public class FlashPlateUpdateNotifier : IFlashPlateUpdateNotifier
{
    private readonly IFlashPlateInfoRepository _flashPlateInfoRepository;
    private readonly IMessageBus _messageBus;
    private readonly ISignalRMessageSender _sender;

    /// <summary>
    /// Constructor
    /// </summary>
    public FlashPlateUpdateNotifier(IFlashPlateInfoRepository flashPlateInfoRepository, IMessageBus messageBus,
        ISignalRMessageSender sender)
    {
        _flashPlateInfoRepository = flashPlateInfoRepository;
        _messageBus = messageBus;
        _sender = sender;
    }

    /// <inheritdoc />
    public async Task NotifyClearPlateAt(int drawerId, int slotIndex)
    {
        _flashPlateInfoRepository.ClearPlateInfoByLocalization(drawerId, slotIndex);

        await NotifyUpdateNeeded(drawerId, slotIndex);
    }

    /// <inheritdoc />
    public async Task NotifyUpdatePlateByBarcode(string barcode, FlashPlateInfo? plateInfo)
    {
        // The position must be found before the write, because a null or re-barcoded plateInfo
        // would make the barcode unfindable afterwards; an unknown barcode changes nothing and
        // publishes nothing.
        var position = _flashPlateInfoRepository.GetPlateLocalizationByBarcode(barcode);

        if (position is null)
        {
            return;
        }

        _flashPlateInfoRepository.UpdatePlateInfoByBarcode(barcode, plateInfo);

        await NotifyUpdateNeeded(position.DrawerId, position.SlotNo);
    }

    /// <inheritdoc />
    public async Task NotifyUpdatePlateAt(int drawerId, int slotIndex, FlashPlateInfo? plateInfo)
    {
        _flashPlateInfoRepository.UpdatePlateInfoByLocalization(drawerId, slotIndex, plateInfo);

        await NotifyUpdateNeeded(drawerId, slotIndex);
    }

    /// <inheritdoc />
    public void NotifyUpdatePlatesTimeEstimations(IEnumerable<FlashPlateInfo?> plateInfoList)
    {
        var plates = plateInfoList.ToList();

        // An empty input sends no message.
        if (!plates.Any()) return;

        // Each entry is projected to PlateProgress, whose JsonProperty names shape the payload
        // sent under the "FlashPlatesTimeEstimationsUpdate" message name.
        var estimations = plates.Select(c => new PlateProgress(c.Uuid, c.Barcode, c.RemainingTime, c.Progress));

        _sender.Send(new PayloadMessage<IEnumerable<PlateProgress>>("FlashPlatesTimeEstimationsUpdate", estimations));
    }

    private async Task NotifyUpdateNeeded(int drawerId, int slotNo)
    {
        // The message carries only the drawer and slot; the handler reads the current info back
        // from the repository.
        await _messageBus.PublishAsync(new FlashPlateInfoUpdateMessage(drawerId, slotNo));
    }
}
