using System.Runtime.InteropServices;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition
{
    /// <summary>
    /// Callback through which the CoreScanner library hands back an XML reply, event or log line.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void XmlResponseHandler([MarshalAs(UnmanagedType.LPStr)] string xml);
}
