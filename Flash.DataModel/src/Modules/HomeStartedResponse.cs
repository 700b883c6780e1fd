/*
 * Reports that homing has started, with the same fields and text form as the completed homing
 * response; the drawer state is null by default.
 */
using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Modules
{
    public class HomeStartedResponse : EjectRetractResponseBase
    {
        public HomeStartedResponse(string moduleName, ServiceResponseCode code, DrawerModuleState? state = null)
            : base(moduleName, code, state)
        {
        }

        public override string ToString()
        {
            return $"ModuleName: {ModuleName}, Status: {Status}, State: {State}";
        }
    }
}
