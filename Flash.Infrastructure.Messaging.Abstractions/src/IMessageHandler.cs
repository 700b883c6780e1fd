using MediatR;

namespace Flash.Infrastructure.Messaging.Abstractions;

/// <summary>
/// Handles the notifications of type <typeparamref name="T"/> published on the <see cref="IMessageBus"/>.
/// </summary>
public interface IMessageHandler<in T> : INotificationHandler<T> where T : INotification
{
}
