/*
 * Starts an external program without a shell, blocks until it exits and returns its exit code,
 * redirecting only standard output. Two methods collect all output into a string, one of them
 * running the command through /usr/bin/sudo. The third passes each output line to a callback as it
 * arrives.
 */
using System;
using System.Diagnostics;

namespace Talbetra.Flash.Common.Linux
{
    public static class ProcessUtility
    {
        public static int RunProcess(string command, string args, out string output)
        {
            output = String.Empty;
            int exitCode = 0;
            using (var process = new Process())
            {
                process.EnableRaisingEvents = false;
                process.StartInfo.FileName = command;
                process.StartInfo.Arguments = args;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                // Reading to the end before waiting drains the pipe, so a child with large output
                // cannot stall on a full buffer while this thread waits.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;
                return exitCode;
            }
        }

        public static int RunProcessAsSuperUser(string command, string args, out string output)
        {
            output = String.Empty;
            int exitCode = 0;
            using (var process = new Process())
            {
                process.EnableRaisingEvents = false;
                process.StartInfo.FileName = "/usr/bin/sudo";
                // Command and args become one argument string for sudo, e.g. "ip" and "link show"
                // give " ip link show ".
                process.StartInfo.Arguments = String.Format(" {0} {1} ", command, args);
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;
                return exitCode;
            }
        }

        public static int RunProcess(string command, string args, Action<string> received)
        {
            int exitCode = 0;
            using (var process = new Process())
            {
                process.EnableRaisingEvents = false;
                process.StartInfo.FileName = command;
                process.StartInfo.Arguments = args;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                // The handler is attached before BeginOutputReadLine, so no line is raised without
                // it; the final event at stream end carries null Data.
                process.OutputDataReceived += (sender, arg) => received.Invoke(arg.Data);
                process.BeginOutputReadLine();
                // The parameterless wait also waits for the asynchronous output handlers to finish
                // before the exit code is read.
                process.WaitForExit();
                exitCode = process.ExitCode;
                return exitCode;
            }
        }
    }
}
