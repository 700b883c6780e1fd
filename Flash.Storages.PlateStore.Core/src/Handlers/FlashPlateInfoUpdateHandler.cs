/*
 * Turns each plate-position message into an update record and queues it in the plate message
 * buffer instead of sending it directly, finishing synchronously. A message without a barcode is
 * resolved by its drawer and slot. A message with a barcode is resolved by searching the
 * repository, so the reported position is where the plate is now, not what the message says.
 */
using System.Threading;
using System.Threading.Tasks;
using Flash.DataModel.EventArguments;
using Flash.DataModel.Suite;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Messages;
using Flash.Storages.PlateStore.Abstractions;

namespace Flash.Storages.PlateStore.Core.Handlers;

internal class FlashPlateInfoUpdateHandler : IMessageHandler<FlashPlateInfoUpdateMessage>
{
    private readonly IFlashPlateMessageBuffer _flashPlateMessageBuffer;
    private readonly IFlashPlateInfoRepository _flashPlateInfoRepository;

    public FlashPlateInfoUpdateHandler(IFlashPlateMessageBuffer flashPlateMessageBuffer, IFlashPlateInfoRepository flashPlateInfoRepository)
    {
        _flashPlateMessageBuffer = flashPlateMessageBuffer;
        _flashPlateInfoRepository = flashPlateInfoRepository;
    }

    public Task Handle(FlashPlateInfoUpdateMessage notification, CancellationToken cancellationToken)
    {
        // The record is built before it is enqueued, so the buffer holds a snapshot of the
        // repository at handling time.
        var data = InformUi(notification);

        _flashPlateMessageBuffer.Enqueue(data);

        return Task.CompletedTask;
    }


    private FlashPlateInfoUpdateData InformUi(FlashPlateInfoUpdateMessage notification)
    {
        if (notification.Barcode is null)
        {
            // May be null for an empty slot; the record is still queued, so the UI can show the
            // slot as empty.
            FlashPlateInfo? plateInfoByLocalizationResponse =
                _flashPlateInfoRepository.GetPlateInfoByLocalization(notification.DrawerId, notification.SlotIndex);

            return new FlashPlateInfoUpdateData
            {
                DrawerId = notification.DrawerId,
                SlotIndex = notification.SlotIndex,
                FlashPlateInfo = plateInfoByLocalizationResponse
            };
        }

        FlashPlateInfo? plateInfoByBarcodeResponse = _flashPlateInfoRepository.GetPlateInfoByBarcode(notification.Barcode);
        // The position is looked up by the message's barcode and then unpacked into the
        // record's drawer and slot fields; without a known position the message's own is used.
        var localization = _flashPlateInfoRepository.GetPlateLocalizationByBarcode(notification.Barcode);

        return new FlashPlateInfoUpdateData
        {
            DrawerId = localization?.DrawerId ?? notification.DrawerId,
            SlotIndex = localization?.SlotNo ?? notification.SlotIndex,
            FlashPlateInfo = plateInfoByBarcodeResponse
        };


    }
}
