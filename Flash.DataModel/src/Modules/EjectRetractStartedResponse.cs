/*
 * Reports that an eject or retract has begun and carries only the base fields. Unlike the
 * completed variant it has no drawer ID, and the state has to be passed.
 */
using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Modules
{
    public class EjectRetractStartedResponse : EjectRetractResponseBase
    {
        public EjectRetractStartedResponse(string moduleName, ServiceResponseCode code, DrawerModuleState? state)
            : base(moduleName, code, state)
        {
        }

        public override string ToString()
        {
            return $"ModuleName: {ModuleName}, Status: {Status}, State: {State}";
        }
    }
}
