using System;
using System.IO;
using Flash.DataModel.Suite;

namespace Flash.DataModel.Database.Interface;

/// <summary>
/// An image queued for upload to the Suite.
/// </summary>
public interface IFlashImageToUpload : IFlashTaskParam
{
    string CanonicalPath { get; }
    Lazy<Stream> FileData { get; }
    string CreatedDate { get; set; }
    int Position { get; }
    int TotalWell { get; }
    string GetBarcode();
}
