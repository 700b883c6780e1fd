using System;
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos;

/// <summary>
/// Until when a locked-out account stays locked (the server's lockedUntil); null when not given.
/// </summary>
[ExcludeFromCodeCoverage]
public class LockDuration
{
    public DateTime? LockedUntil { get; set; }
}
