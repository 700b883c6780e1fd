/*
 * Plain data holder for a pressure move: four float and three int settings, all mutable,
 * defaulting to zero with no checks.
 */
namespace Flash.Driver;

public class PressureMoveParameters
{
    public float Acceleration { get; set; }
    public float ApproachVelocity { get; set; }
    public float StepWidth { get; set; }
    public float Velocity { get; set; }

    public int Hysteresis { get; set; }
    public int IterationToError { get; set; }
    public int TargetForce { get; set; }
}
