using System;
using System.Diagnostics;
using System.IO;

namespace Flash.ExternLibs.InstrumentFunctionsLibHelper;

/// <summary>
/// Version of the instrument functions library (the managed InstrumentFunctions layer over the CANopen library).
/// </summary>
public static class InstrumentFunctionsLibUtils
{
    private const string DLL_FILE_NAME = "InstrumentFunctions.dll";

    /// <summary>
    /// The file version of InstrumentFunctions.dll beside the program; where the library is built into the
    /// program, the version of the assembly that holds it.
    /// </summary>
    public static string GetVersionFromDllFile()
    {
        var path = Path.Combine(AppContext.BaseDirectory, DLL_FILE_NAME);
        if (File.Exists(path))
            return FileVersionInfo.GetVersionInfo(path).FileVersion;

        return typeof(InstrumentInterface.GetVersionData).Assembly.GetName().Version?.ToString();
    }
}
