/*
 * Shared base for the eject, retract and homing responses. It stores the module name, status code
 * and an optional drawer state, all fixed at construction.
 */
using Flash.Common.ServiceResponse;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flash.DataModel.Modules;

public class EjectRetractResponseBase
{
    public EjectRetractResponseBase(string moduleName, ServiceResponseCode code, DrawerModuleState? state)
    {
        ModuleName = moduleName;
        Status = code;
        State = state;
    }

    /// <summary>
    /// Serialized by enum name rather than number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public DrawerModuleState? State { get; }

    public ServiceResponseCode Status { get; }

    public string ModuleName { get; }
}
