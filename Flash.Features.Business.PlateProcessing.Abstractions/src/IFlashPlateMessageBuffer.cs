using Flash.DataModel.EventArguments;

namespace Flash.Features.Business.PlateProcessing.Abstractions;

/// <summary>
/// Queue of plate updates waiting to be sent to the UI.
/// </summary>
public interface IFlashPlateMessageBuffer
{
    void Enqueue(FlashPlateInfoUpdateData msg);

    IEnumerable<FlashPlateInfoUpdateData> DequeueAll();

    FlashPlateInfoUpdateData Dequeue();
}
