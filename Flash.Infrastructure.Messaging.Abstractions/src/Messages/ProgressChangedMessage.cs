using MediatR;

namespace Flash.Infrastructure.Messaging.Abstractions.Messages;

/// <summary>
/// The progress of the running plates changed, so their time estimations are due.
/// </summary>
public record ProgressChangedMessage : INotification;
