using System.Globalization;
using Flash.DataModel.Database.Interface;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.LegacyModel;

/// <summary>
/// A scheduled support package upload: the package (Path) and its period (Parameter4 = "from,to").
/// </summary>
public class FlashScheduledSupportPckgToUpload : FlashTaskParamBase, IFlashScheduledSupportPckgToUpload
{
    public FlashScheduledSupportPckgToUpload(SynchronizationTask task) : base(task)
    {
        CanonicalPath = task.Path;
        var dates = (task.Parameter4 ?? string.Empty).Split(',');
        FromDate = dates.Length == 2 ? DateTime.Parse(dates[0], CultureInfo.InvariantCulture) : DateTime.MinValue;
        ToDate = dates.Length == 2 ? DateTime.Parse(dates[1], CultureInfo.InvariantCulture) : DateTime.MinValue;
    }

    public DateTime FromDate { get; }
    public DateTime ToDate { get; }
    public string CanonicalPath { get; }
    public DateTime DueDate { get; set; }
}
