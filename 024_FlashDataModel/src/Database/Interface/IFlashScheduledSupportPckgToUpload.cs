using Flash.DataModel.Suite;

namespace Flash.DataModel.Database.Interface;

/// <summary>
/// A scheduled support package upload (the package file and the period it covers).
/// </summary>
public interface IFlashScheduledSupportPckgToUpload : IFlashTaskParam
{
    DateTime FromDate { get; }
    DateTime ToDate { get; }
    string CanonicalPath { get; }
    DateTime DueDate { get; set; }
}
