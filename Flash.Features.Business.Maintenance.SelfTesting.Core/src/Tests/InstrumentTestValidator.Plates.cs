using Flash.Common.ServiceResponse;
using Flash.Module.Thermocycler;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Tests
{
    internal sealed partial class InstrumentTestValidator
    {
        /// <summary>
        /// No plate is held anywhere but in the drawers: not by the hand, the primer roller or a thermocycler.
        /// </summary>
        internal ServiceResponseCode IsNoPlateOtherThanTray()
        {
            ServiceResponseCode code = IsModuleHasNoPlate(_handModule.HasPlate);
            if (code == ServiceResponseCode.Ok)
            {
                code = IsModuleHasNoPlate(_primerRollerModule.HasPlate);
            }

            foreach (ITCModule thermoCycler in _thermoCyclerModules)
            {
                if (code != ServiceResponseCode.Ok)
                {
                    break;
                }

                code = IsModuleHasNoPlate(thermoCycler.HasPlate);
            }

            return code;
        }
    }
}
