using System.Collections.Generic;
using Flash.DataModel.Profile;

namespace Flash.Module.Thermocycler.FunctionalFeatures
{
    /// <summary>
    /// Adds the over- and undershoot steps of the thermocycler settings to a profile's cycles.
    /// </summary>
    public interface IOverUndershootFunction
    {
        IReadOnlyList<ThermocycleProfileCycling> GetCyclesWithOverUndershoot(IReadOnlyList<ThermocycleProfileCycling> cycles);

        /// <summary>
        /// The block temperature a profile starts from (the thermo controller's minimum ambient temperature).
        /// </summary>
        float MinAmbientTemperature { get; }
    }
}
