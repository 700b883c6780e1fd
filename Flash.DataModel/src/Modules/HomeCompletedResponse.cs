/*
 * Reports a finished homing run with module name and status; the drawer state may be omitted and
 * then stays null.
 */
using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Modules;

public class HomeCompletedResponse : EjectRetractResponseBase
{
    public HomeCompletedResponse(string moduleName, ServiceResponseCode code, DrawerModuleState? state = null)
        : base(moduleName, code, state)
    {
    }

    public override string ToString()
    {
        return $"ModuleName: {ModuleName}, Status: {Status}, State: {State}";
    }
}
