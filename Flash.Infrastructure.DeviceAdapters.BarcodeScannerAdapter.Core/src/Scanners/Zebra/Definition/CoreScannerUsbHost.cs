/*
 * Maps each USB host variant to the string code that SwitchHostMode sends as arg-string. Every
 * enum member has an entry, so the indexer does not throw for a defined value. The read-only
 * wrapper makes any attempt to add or remove entries throw.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    public static class CoreScannerUsbHost
    {
        public static readonly IDictionary<HostVariant, string> StringCodeFromHostVariant =
            new ReadOnlyDictionary<HostVariant, string>(new Dictionary<HostVariant, string>
            {
                {HostVariant.IBMHID, "XUA-45001-1"},
                {HostVariant.IBMTT, "XUA-45001-2"},
                {HostVariant.HIDKB, "XUA-45001-3"},
                {HostVariant.SNAPI_IMAGING, "XUA-45001-9"},
                {HostVariant.SNAPI, "XUA-45001-10"},
                {HostVariant.CDC_SERIAL_EMULATION, "XUA-45001-11"}
            });

        public enum HostVariant
        {
            IBMHID,
            IBMTT,
            HIDKB,
            SNAPI_IMAGING,
            SNAPI,
            CDC_SERIAL_EMULATION
        }
    }
}
