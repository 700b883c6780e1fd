using MediatR;

namespace Flash.Infrastructure.Messaging.Abstractions.Messages;

/// <summary>
/// A run step of a plate changed its state.
/// </summary>
public record RunStepStateChangedMessage<T>(T Data) : INotification;
