namespace Flash.UpdateTool.Configuration.Models;

public class PrimingRollingFeature
{
    public float OffsetFillRow { get; set; }
    public float OffsetFillCol { get; set; }
    public float MinPrimePos { get; set; }
    public float MaxPrimePos { get; set; }
    public float MinPrimeVel { get; set; }
    public float MaxPrimeVel { get; set; }
    public float MinPrimeAcc { get; set; }
    public float MaxPrimeAcc { get; set; }
}
