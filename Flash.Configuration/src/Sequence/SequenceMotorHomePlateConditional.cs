/*
 * Homing step that adds a flag for homing with a plate, appended to the base description.
 */
namespace Flash.Configuration.Sequence
{
    public class SequenceMotorHomePlateConditional : SequenceMotorHome
    {
        public bool HomeWithPlate { get; set; }

        public override string ToString()
        {
            return $"{base.ToString()}, homeWithPlate={HomeWithPlate}";
        }
    }
}
