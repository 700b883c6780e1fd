/*
 * Counts and terminates processes that have the same name as the current one. It uses Process on
 * Windows and LinuxProcessHandler on every other OS. The count includes the current process, so a
 * result above 1 means another instance is running.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Flash.Utils.Processes;

namespace Flash.UIService.Helpers;

public static class CswProcessHelper
{
    /// <summary>
    /// Any OS other than Windows takes the LinuxProcessHandler path, not only Linux.
    /// </summary>
    private static bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

    public static int CountInstances()
    {
        var currentProcess = Process.GetCurrentProcess();
        return IsWindows
            ? Process.GetProcessesByName(currentProcess.ProcessName)
                .Length
            : LinuxProcessHandler.GetProcessesByName(currentProcess.ProcessName)
                .Length;
    }

    public static void KillOtherInstances()
    {
        var currentProcess = Process.GetCurrentProcess();

        if (IsWindows)
        {
            // Filtering by Id keeps the current process out of the list. Matches are killed one by
            // one, and an exception from Kill ends the loop early.
            foreach (var process in Process.GetProcessesByName(currentProcess.ProcessName)
                         .Where(x => x.Id != currentProcess.Id))
            {
                process.Kill();
            }
        }
        else
        {
            foreach (var process in LinuxProcessHandler.GetProcessesByName(currentProcess.ProcessName)
                         .Where(x => x.Id != currentProcess.Id))
            {
                process.Kill();
            }
        }
    }
}
