namespace Flash.Features.Business.PlateProcessing.Abstractions;

/// <summary>
/// Turns the task sequencer's plate events into plate info updates for the UI, the database and the Suite.
/// Resolved once at start-up so that it subscribes.
/// </summary>
public interface IFlashPlateInfoDataEventHub
{
}
