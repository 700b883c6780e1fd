using System;
using System.IO;

namespace Flash.DataModel.Database.Interface;

/// <summary>
/// A support package file to upload to the Suite, covering the logs from FromDate to ToDate.
/// </summary>
public interface IFlashSupportPckgToUpload : IDisposable
{
    DateTime FromDate { get; }
    DateTime ToDate { get; }
    Stream FileData { get; }
    string FileName { get; }
    string SupportPackageFilePath { get; }
    string GetSHA1ChecksumData();
}
