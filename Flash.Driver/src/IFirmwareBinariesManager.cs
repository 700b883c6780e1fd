using Flash.Common.ServiceResponse;

namespace Flash.Driver;

/// <summary>
/// Finds a firmware binary in the firmware folder and checks it against its SHA-512.
/// </summary>
public interface IFirmwareBinariesManager
{
    ServiceResponseCode GetVerifiedFirmwareBinaryPath(string filename, string expectedSha512, out string path);
}
