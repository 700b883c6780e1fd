/*
 * Mutable roller settings: a velocity and an integer force.
 */
namespace Flash.DataModel.Microplate
{
    public sealed class Roller
    {
        #region Properties

        public double Velocity { get; set; }

        public int Force { get; set; }
        #endregion Properties
    }
}
