/*
 * Wraps the native CoreScannerAPI library through P/Invoke and turns its integer status codes into
 * exceptions whenever they differ from STATUS_SUCCESS. Init opens the connection and sets a
 * process-wide flag, and DeInit closes it and clears the flag. Each of these skips the native call
 * when already in the target state, unless force is passed. The synchronous calls receive their
 * XML through a callback that stores it in a local, and GetScanners parses that XML into
 * ScannerInfo objects.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra.Definition;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core.Scanners.Zebra
{
  // http://www.zebra.com/zh/en/software/scanning/barcode-support-core-scanner-framework-windows.html
  public static class CoreScannerApi
  {
    #region Private fields

    /// <summary>
    /// Set only after Open succeeds and cleared only after Close succeeds, so a failed call leaves
    /// it unchanged.
    /// </summary>
    private static bool _initialized;

    #endregion

    #region API's

    [DllImport("CoreScannerAPI")]
    public static extern void RegisterLogCallback(XmlResponseHandler handler);

    public static void DeInit(bool force = false)
    {
      // With force, Close is attempted even if Init never ran.
      if (!force && !_initialized)
        return;

      var retVal = Close();
      if (retVal != (int) StatusID.STATUS_SUCCESS)
        throw new ZebraScannerException((StatusID) retVal,
          $"Unable to close connection to CoreScanner, error: {(StatusID)retVal}");

      _initialized = false;
    }

    public static void ExecCommand(ScannerCommand opcode, string xmlIn)
    {
      var xmlOut = "";
      // The XML returned by the scanner is discarded.
      ExecCommand(opcode, xmlIn, out xmlOut);
    }

    public static void ExecCommand(ScannerCommand opcode, string xmlIn, out string xmlOut)
    {
      // synchronous version for Exec Command
      var outXml = "";

      // The result is whatever the callback stored before the native call returned. If it was
      // never invoked, xmlOut stays an empty string.
      var retVal = ExecCommand((uint)opcode, xmlIn, s =>
        {
          outXml = s;
        });

      // Unlike Init and DeInit, a failure here throws a plain Exception rather than
      // ZebraScannerException.
      if (retVal != (int) StatusID.STATUS_SUCCESS)
        throw new Exception($"Unable to execute command to CoreScanner,  error: {(StatusID)retVal}");

      xmlOut = outXml;
    }

    public static void ExecCommandAsync(ScannerCommand opcode, string xmlIn)
    {
      var retVal = ExecCommandAsync((uint)opcode, xmlIn);
      if (retVal != (int) StatusID.STATUS_SUCCESS)
        throw new Exception($"Unable to execute command asynchronously to CoreScanner,  error: {(StatusID)retVal}");
    }

    public static ScannerInfo[] GetScanners()
    {
      uint count = 0;
      var outXml = string.Empty;
      // The native call fills count through the ref parameter and delivers the scanner list as XML
      // through the callback.
      var retVal = GetScanners(ref count, xml => { outXml = xml; });

      if (retVal != (int) StatusID.STATUS_SUCCESS)
        throw new Exception($"Unable to get scanners, error: {(StatusID)retVal}");

      // A zero count returns an empty array without parsing any XML.
      if (count == 0)
        return new ScannerInfo[0];

      var scanners = Definition.Scanners.FromXml(outXml);
      return scanners.ScannerInfos.ToArray();
    }

    public static void Init(bool force = false)
    {
      if (!force && _initialized)
        return;

      var retVal = Open();
      if (retVal != (int) StatusID.STATUS_SUCCESS)
        throw new ZebraScannerException((StatusID) retVal,
          $"Unable to open connection to CoreScanner, error: {(StatusID)retVal}");

      _initialized = true;
    }

    /// <summary>
    /// A marshaled delegate is kept alive only for the duration of the call, so the caller must
    /// hold a reference to handler for as long as native code may invoke it.
    /// </summary>
    public static void RegisterEventCallback(ScannerRandomEventID eventID, XmlResponseHandler handler)
    {
      // call RegisterCallback for management event notification
      RegisterCallback(eventID, handler);
    }

    [DllImport("CoreScannerAPI")]
    private static extern int Close();

    [DllImport("CoreScannerAPI")]
    private static extern int ExecCommand([In] uint opcode, [In] [MarshalAs(UnmanagedType.LPWStr)] string xmlIn,
      [In] [MarshalAs(UnmanagedType.FunctionPtr)] XmlResponseHandler callback);

    [DllImport("CoreScannerAPI")]
    private static extern int ExecCommandAsync([In] uint opcode, [In] [MarshalAs(UnmanagedType.LPWStr)] string xmlIn);

    [DllImport("CoreScannerAPI")]
    private static extern int GetScanners(ref uint scannerCount,
      [In] [MarshalAs(UnmanagedType.FunctionPtr)] XmlResponseHandler callback);

    [DllImport("CoreScannerAPI")]
    private static extern int Open();

    [DllImport("CoreScannerAPI")]
    private static extern void RegisterCallback(ScannerRandomEventID eventID,
      [In] [MarshalAs(UnmanagedType.FunctionPtr)] XmlResponseHandler handler);

    #endregion
  }
}
