using System;
using Flash.DataModel.Suite;

namespace Flash.DataModel.Database.Interface;

/// <summary>
/// A support package upload queued for later; DueDate stays DateTime.MinValue until it is done.
/// </summary>
public interface IFlashScheduledSupportPckgToUpload : IFlashTaskParam
{
    DateTime FromDate { get; }
    DateTime ToDate { get; }
    string CanonicalPath { get; }
    DateTime DueDate { get; set; }
}
