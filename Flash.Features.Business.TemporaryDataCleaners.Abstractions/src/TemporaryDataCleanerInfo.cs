namespace Flash.Features.Business.TemporaryDataCleaners.Abstractions;

public class TemporaryDataCleanerInfo
{
    public int CleanProgress { get; set; }

    public bool IsCleaningTempData { get; set; }

    /// <summary>Clean period in hours (0 = disabled).</summary>
    public int Schedule { get; set; }
}
