/*
 * Chooses whether binned pixels are averaged or summed; Average is the configured default.
 */
namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

public enum BinningMode
{
  Average,
  Sum
}
