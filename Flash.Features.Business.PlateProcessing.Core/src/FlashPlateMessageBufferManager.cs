/*
 * Runs as a hosted background loop that drains the plate message buffer about once per second and
 * forwards updates over SignalR. On each tick with a live connection, it takes every buffered
 * update and collapses repeated updates for the same drawer slot into the newest one. It then
 * sends each survivor as a "FlashPlateInfoUpdate" payload. While the connection is down, nothing
 * is dequeued, so updates keep accumulating in the buffer until it reconnects.
 */
using System.Collections.Concurrent;
using Flash.DataModel.EventArguments;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Infrastructure.SignalRMessaging.Abstractions;
using Flash.Infrastructure.SignalRMessaging.Abstractions.Models;
using Microsoft.Extensions.Hosting;

namespace Flash.Features.Business.PlateProcessing.Core;

public class FlashPlateMessageBufferManager : BackgroundService
{
    private readonly IFlashPlateMessageBuffer _flashPlateMessageBuffer;
    private readonly ISignalRMessageSender _signalRMessageSender;        
    private readonly ISignalRConnectionVerifier _signalRConnectionVerifier;
    private readonly PeriodicTimer _timer = new PeriodicTimer(TimeSpan.FromMilliseconds(1000));

    public FlashPlateMessageBufferManager(
        IFlashPlateMessageBuffer flashPlateMessageBuffer,
        ISignalRMessageSender signalRMessageSender,
        ISignalRConnectionVerifier signalRConnectionVerifier)
    {
        _flashPlateMessageBuffer = flashPlateMessageBuffer;
        _signalRMessageSender = signalRMessageSender;
        _signalRConnectionVerifier = signalRConnectionVerifier;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // The loop waits a full second before the first pass and stops when stoppingToken is
        // cancelled.
        while (await _timer.WaitForNextTickAsync(stoppingToken))
        {
            if (_signalRConnectionVerifier.SignalRIsConnected)
            {
                // ToList forces the lazy DequeueAll to run, emptying the buffer before grouping.
                var dequeuedMessages = _flashPlateMessageBuffer.DequeueAll().ToList();
                if (dequeuedMessages.Count <= 0) continue;

                // GroupBy keeps each group's items in arrival order, so Last is the newest. For
                // example, updates A, B, C for drawer 1 slot 2 and D for drawer 1 slot 3 yield
                // only C and D.
                var lastMessagesList = dequeuedMessages
                    .GroupBy(c => new { c.DrawerId, c.SlotIndex})
                       .Select(c => c.Last())
                       .ToList();

                foreach (var message in lastMessagesList)
                {
                    _signalRMessageSender.Send(new PayloadMessage<FlashPlateInfoUpdateData>("FlashPlateInfoUpdate", message));
                }
            }
        }
    }
}
