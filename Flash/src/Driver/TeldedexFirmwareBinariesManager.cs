/*
 * Locates a firmware file under the configured folder and hands back its path only when the
 * SHA-512 of the file's contents matches the expected value. GetVerifiedFirmwareBinaryPath joins
 * the folder and file name, hashes the file through GetHash, renders the digest as hex with
 * HashBytesToString, and compares the two strings.
 */
using System.Security.Cryptography;
using System.Text;
using Talbetra.Flash.Common.Logger;
using Flash.Common;
using Flash.Common.ServiceResponse;

namespace Flash.Driver;

internal class TeldedexFirmwareBinariesManager : IFirmwareBinariesManager
{
    #region data members

    private readonly ICSWLogger _logger;

    private readonly string _firmwareBinaryFolder;

    #endregion

    #region constructors
    
    public TeldedexFirmwareBinariesManager(string firmwareBinaryFolder, ICSWLogger logger)
    {
        _firmwareBinaryFolder = firmwareBinaryFolder;
        _logger = logger;
    }

    #endregion

    #region IFirmwareBinariesManager

    /// <summary>
    /// The out path stays null when the hashes differ. A missing or unreadable file throws from
    /// File.OpenRead instead of returning a failure code.
    /// </summary>
    public ServiceResponseCode GetVerifiedFirmwareBinaryPath(string filename, string expectedSha512, out string path)
    {
        string fullPathToFile = Path.Combine(_firmwareBinaryFolder, filename);
        path = null;

        string computedSha512 = HashBytesToString(GetHash(fullPathToFile));

        _logger.LogDebug((string.Format("File={0} ComputedHash={1} ExpectedHash={2}", fullPathToFile,
            computedSha512, expectedSha512)));

        // The == operator compares strings ordinally and case-sensitively against the lowercase
        // hex built below, so an expected hash written in uppercase never matches.
        if (computedSha512 == expectedSha512)
        {
            path = fullPathToFile;
            return ServiceResponseCode.Success;
        }
        _logger.LogError(string.Format("Failed to verify Firmware File Integrity"));
        return ServiceResponseCode.FirmwareFailedVerifyIntegrity;
    }

    #endregion
    
    #region utils
    
    private static IEnumerable<byte> GetHash(string filename)
    {
        using var sHA512 = SHA512.Create();
        using var stream = File.OpenRead(filename);
        var hash = sHA512.ComputeHash(stream);
        return hash;
    }

    private static string HashBytesToString(IEnumerable<byte> bytes)
    {
        StringBuilder sOutput = new StringBuilder();

        foreach (byte b in bytes)
        {
            // Each byte becomes two lowercase hex digits, e.g. 0x0A becomes "0a", so a 64-byte
            // SHA-512 digest yields 128 characters.
            sOutput.Append(b.ToString("x2"));
        }
        return sOutput.ToString();
    }

    #endregion

}
