namespace Flash.UpdateTool.Configuration.Models;

public class TCCapabilityInfo
{
    public float MaxCyclingTemperature { get; set; }
    public float MaxRampingSpeed { get; set; }
    public float MinCyclingTemperature { get; set; }
    public float MinRampingSpeed { get; set; }
    public float RampingSpeed { get; set; }
    public int MaxCyclingDuration { get; set; }
    public int MaxCyclingStepCount { get; set; }
    public int MaxCyclingStepIteration { get; set; }
    public int MinCyclingDuration { get; set; }
    public int MinCyclingStepCount { get; set; }
    public int MinCyclingStepIteration { get; set; }
}
