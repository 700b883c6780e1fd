/*
 * Lists the two trigger modes: continuous capture or capture by software trigger.
 */
namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

public enum TriggerMode
{
  Continuous,
  SoftwareTrigger,
  Software
}
