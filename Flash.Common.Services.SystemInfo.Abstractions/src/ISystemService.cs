using System.Threading.Tasks;
using Flash.Common.ServiceResponse;

namespace Flash.Common.Services.SystemInfo.Abstractions;

/// <summary>
/// The instrument's device (host) name.
/// </summary>
public interface ISystemService
{
    ServiceResponse<string> GetDeviceName();

    Task<ServiceResponse.ServiceResponse> SetDeviceNameAsync(string deviceName);
}
