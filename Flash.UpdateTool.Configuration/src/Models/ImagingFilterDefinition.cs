/*
 * Describes one imaging filter together with its default exposure and gain.
 */
namespace Flash.UpdateTool.Configuration.Models;

using DataModel.Profile;

public class ImagingFilterDefinition
{
    public float DefaultImagingExposure { get; set; }
    public float DefaultImagingGain { get; set; }
    public OpticalFilter Filter { get; set; }
}
