using System.Diagnostics.CodeAnalysis;
using Flash.DataModel.Service;

namespace Flash.UIService.Models
{
    /// <summary>
    /// Information needed for a clear module fault session.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ClearModuleFaultInfo
    {
        public DrawerSlotInfo SlotInfo { get; set; }
        public string ModuleName { get; set; }
    }
}
