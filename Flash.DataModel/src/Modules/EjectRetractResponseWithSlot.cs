/*
 * Extends the completed eject or retract response with the list of drawer slots involved, which
 * ToString also prints.
 */
using System.Collections.Generic;
using Flash.Common.ServiceResponse;
using Newtonsoft.Json;

namespace Flash.DataModel.Modules;

public class EjectRetractResponseWithSlot : EjectRetractCompletedResponse
{
    public EjectRetractResponseWithSlot
    (
        List<int> slots,
        string moduleName,
        int drawerID,
        ServiceResponseCode code,
        DrawerModuleState? state
    ) : base(moduleName, drawerID, code, state)
    {
        Slots = slots;
    }

    public List<int> Slots { get; }

    public override string ToString()
    {
        // A null list prints nothing after "Slots: ", and a list [1, 3] prints as "1, 3".
        var slotsAsString = Slots == null ? string.Empty : string.Join(", ", Slots);
        return $"ModuleName: {ModuleName}, Status: {Status}, State: {State}, Slots: {slotsAsString}";
    }
}
