/*
 * Firmware stall-guard settings: a signed tuning value and two velocity-step bounds.
 */
namespace Talbetra.Flash.Driver.Motor
{
    public class StallGuardSettingFw
    {
        public sbyte Tuning { get; set; }

        public short LowerVelocityStep { get; set; }
        public short UpperVelocityStep { get; set; }
    }
}
