using MediatR;

namespace Flash.Infrastructure.Messaging.Abstractions.Messages;

/// <summary>
/// The hand tries to retrieve a plate from a thermocycler: the unclamp attempt running, 0 once finished.
/// </summary>
public record RetrieveAttemptFromTcMessage(string Barcode, int Attempt) : INotification;
