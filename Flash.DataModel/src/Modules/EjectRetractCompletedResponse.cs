/*
 * Describes a finished eject or retract together with the drawer it used. The module name, status
 * and optional state are stored by the base class.
 */
using Flash.Common.ServiceResponse;
using Newtonsoft.Json;

namespace Flash.DataModel.Modules
{
    public class EjectRetractCompletedResponse : EjectRetractResponseBase
    {
        /// <summary>
        /// Populate lets Json.NET assign the int default, 0, when the JSON has no DrawerID.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int DrawerID { get; }

        public EjectRetractCompletedResponse
        (
            string moduleName,
            int drawerID,
            ServiceResponseCode code,
            DrawerModuleState? state = null
        ) : base(moduleName, code, state)
        {
            DrawerID = drawerID;
        }

        public override string ToString()
        {
            return $"ModuleName: {ModuleName}, Status: {Status}, State: {State}";
        }
    }
}
