using MediatR;

namespace Flash.Infrastructure.Messaging.Abstractions.Messages;

/// <summary>
/// An image was captured and saved.
/// </summary>
public record ImageCapturedMessage<T>(T Data) : INotification;
