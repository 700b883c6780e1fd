/*
 * Parameters for one heating command: ramp speed, target temperature and duration.
 */
namespace Flash.DataModel.Service;

public class CyclerHeatData
{
    public float RampingSpeed { get; set; }

    public float TargetTemperature { get; set; }

    public int Duration { get; set; }
}
