/*
 * Shared constant text used as a fault reason string.
 */
namespace Flash.Module.Common;

public static class FaultReasons
{
    public const string PLATE_STUCK_IN_THERMOCYCLER = "Plate stuck in TC";
}
