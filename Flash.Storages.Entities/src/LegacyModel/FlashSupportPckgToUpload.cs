using System.Security.Cryptography;
using Flash.DataModel.Database.Interface;

namespace Flash.Storages.Entities.LegacyModel;

/// <summary>
/// A support package file to upload; the file opens on first read and closes on Dispose.
/// </summary>
public sealed class FlashSupportPckgToUpload : IFlashSupportPckgToUpload
{
    private readonly Lazy<Stream> _fileData;

    public FlashSupportPckgToUpload(DateTime fromDate, DateTime toDate, string supportPackageFilePath, string fileName)
    {
        FromDate = fromDate;
        ToDate = toDate;
        SupportPackageFilePath = supportPackageFilePath;
        FileName = fileName;
        _fileData = new Lazy<Stream>(() => File.OpenRead(supportPackageFilePath));
    }

    public DateTime FromDate { get; }
    public DateTime ToDate { get; }
    public Stream FileData => _fileData.Value;
    public string FileName { get; }
    public string SupportPackageFilePath { get; }

    public string GetSHA1ChecksumData()
    {
        using var file = File.OpenRead(SupportPackageFilePath);
        return Convert.ToHexString(SHA1.HashData(file)).ToLowerInvariant();
    }

    public void Dispose()
    {
        if (_fileData.IsValueCreated)
        {
            _fileData.Value.Dispose();
        }
    }
}
