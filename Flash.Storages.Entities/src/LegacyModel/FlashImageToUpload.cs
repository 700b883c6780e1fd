using Flash.DataModel.Database.Interface;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.LegacyModel;

/// <summary>
/// An image file (Path) to upload (Parameter1 = canonical path, Parameter2 = position, Parameter3 = wells of the plate);
/// the file opens on first read and closes on Dispose.
/// </summary>
public class FlashImageToUpload : FlashTaskParamBase, IFlashImageToUpload, IDisposable
{
    public FlashImageToUpload(SynchronizationTask task) : base(task)
    {
        var path = task.Path;
        CanonicalPath = task.Parameter1 ?? Path.GetFileName(path);
        Position = int.TryParse(task.Parameter2, out var position) ? position : 0;
        TotalWell = int.TryParse(task.Parameter3, out var wells) ? wells : 0;
        CreatedDate = CreatedDateUtc.ToString("O");
        FileData = new Lazy<Stream>(() => File.OpenRead(path));
    }

    public string CanonicalPath { get; }
    public Lazy<Stream> FileData { get; }
    public string CreatedDate { get; set; }
    public int Position { get; }
    public int TotalWell { get; }

    public string GetBarcode() => PlateBarcode;

    public void Dispose()
    {
        if (FileData.IsValueCreated)
        {
            FileData.Value.Dispose();
        }
    }
}
