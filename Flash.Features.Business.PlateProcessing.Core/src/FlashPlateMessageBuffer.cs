/*
 * Holds plate info updates in a thread-safe FIFO queue so producers can add them from any thread
 * while a consumer drains them in arrival order.
 */
using System.Collections.Concurrent;
using Flash.DataModel.EventArguments;
using Flash.Features.Business.PlateProcessing.Abstractions;

namespace Flash.Features.Business.PlateProcessing.Core;

public class FlashPlateMessageBuffer : IFlashPlateMessageBuffer
{
    private readonly ConcurrentQueue<FlashPlateInfoUpdateData> _queue = new();

    public void Enqueue(FlashPlateInfoUpdateData msg)
    {
        _queue.Enqueue(msg);
    }

    public IEnumerable<FlashPlateInfoUpdateData> DequeueAll()
    {
        // Wrapping the queue makes each TryTake remove the item from _queue itself. Items leave
        // the buffer only as the caller enumerates them, so a partially enumerated result leaves
        // the rest queued.
        using var collection = new BlockingCollection<FlashPlateInfoUpdateData>(_queue);
        while (collection.TryTake(out var item))
        {
            yield return item;
        }
    }

    public FlashPlateInfoUpdateData Dequeue()
    {
        // On an empty queue TryDequeue fails and msg keeps its default value, which is returned.
        _queue.TryDequeue(out var msg);
        return msg;
    }
}
