using MediatR;

namespace Flash.Features.Business.HumanMachineInterfaces.Abstractions.Audio.Bus;

/// <summary>
/// Asks for a sound to be played (sent with IMessageBus.PublishRequest).
/// </summary>
public sealed class AudioEventRequest : IRequest
{
    public AudioEventRequest(AudioEvent audioEvent)
    {
        AudioEvent = audioEvent;
    }

    public AudioEvent AudioEvent { get; }
}
