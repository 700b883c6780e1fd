using MediatR;

namespace Flash.Infrastructure.Messaging.Abstractions.Messages;

/// <summary>
/// The plate at a drawer slot (or, with a barcode, the plate with that barcode) changed.
/// </summary>
public record FlashPlateInfoUpdateMessage(int DrawerId, int SlotIndex, string? Barcode = null) : INotification;
