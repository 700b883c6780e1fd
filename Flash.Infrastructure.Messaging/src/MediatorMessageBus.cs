using Flash.Infrastructure.Messaging.Abstractions;
using MediatR;

namespace Flash.Infrastructure.Messaging;

/// <summary>
/// <see cref="IMessageBus"/> handing on to MediatR.
/// </summary>
public class MediatorMessageBus : IMessageBus
{
    private readonly IMediator _mediator;

    public MediatorMessageBus(IMediator mediator)
    {
        _mediator = mediator;
    }

    public void Publish(INotification message)
    {
        _mediator.Publish(message).GetAwaiter().GetResult();
    }

    public Task PublishAsync(INotification message)
    {
        return _mediator.Publish(message);
    }

    public Task PublishRequest(IRequest request)
    {
        return _mediator.Send(request);
    }
}
