using Newtonsoft.Json;

namespace Flash.Infrastructure.SignalRMessaging.Abstractions.Models;

/// <summary>
/// A message for the UI: its name (what it is about) and its payload.
/// </summary>
public record PayloadMessage<T>(
    [property: JsonProperty("name")]
    string Name,
    [property: JsonProperty("payload")]
    T Payload);
