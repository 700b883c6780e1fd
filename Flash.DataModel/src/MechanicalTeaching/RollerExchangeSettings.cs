/*
 * Configuration that wraps pressure arm unclamp settings. The property isn't marked required, so a
 * file without it leaves it null.
 */
using Flash.Common.Configuration;

namespace Flash.DataModel.MechanicalTeaching
{
    public class RollerExchangeSettings : ConfigJson<RollerExchangeSettings>
    {
        #region Properties

        public PressureArmUnclamp PressureArmUnclamp { get; set; }

        #endregion Properties
    }
}
