/*
 * Carries the device name to set as a single string.
 */
namespace Flash.DataModel.Service;

public class SetDeviceNameRequest
{
    public string DeviceName { get; set; }
}
