/*
 * Starts external programs, waits for them to exit and returns their exit codes, giving back their
 * output either as a string or line by line through a callback. Each method creates, runs and
 * disposes its own Process, and the methods share no state. Bash runs a command line through
 * /bin/bash -c, RunProcess runs a program directly, and RunProcessAsSuperUser runs it through
 * /usr/bin/sudo.
 */
using System;
using System.Diagnostics;

namespace Flash.Utils.Processes
{
    public static class ProcessUtility
    {
        public static int Bash(this string cmd, out string result)
        {
            // Only double quotes are escaped, so the command stays one -c argument once it is
            // wrapped in quotes; for example echo "hi" is passed as -c "echo \"hi\"".
            string escapedArgs = cmd.Replace("\"", "\\\"");

            using (var process = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "/bin/bash",
                    Arguments = $"-c \"{escapedArgs}\"",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                }
            })
            {
                process.Start();
                // Stderr is drained asynchronously while stdout is read on this thread, so a child
                // that fills its stderr pipe cannot stall while this thread waits on stdout.
                var stdErrTask = process.StandardError.ReadToEndAsync();
                string stdOut = process.StandardOutput.ReadToEnd();
                string stdErr = stdErrTask.Result;
                process.WaitForExit();
                // A zero exit code returns stdout and any other code returns stderr; the other
                // stream is dropped.
                result = (process.ExitCode == 0) ? stdOut : stdErr;
                return process.ExitCode;
            }
        }

        public static int RunProcess(string command, string args, out string output)
        {
            output = string.Empty;

            using (var process = new Process())
            {
                process.EnableRaisingEvents = false;

                process.StartInfo.FileName               = command;
                process.StartInfo.Arguments              = args;
                // Only stdout is redirected, so anything the child writes to stderr is not part of
                // output.
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.CreateNoWindow         = true;
                process.StartInfo.UseShellExecute        = false;

                process.Start();
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                return process.ExitCode;
            }
        }

        public static int RunProcess(string command, string args, Action<string> received)
        {
            using (var process = new Process())
            {
                process.EnableRaisingEvents = false;

                process.StartInfo.FileName               = command;
                process.StartInfo.Arguments              = args;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.CreateNoWindow         = true;
                process.StartInfo.UseShellExecute        = false;
                process.StartInfo.RedirectStandardError  = true;

                process.Start();

                var sync = new object();
                // Handlers are attached before BeginOutputReadLine starts reading, so no line is
                // missed. The lock stops received from running on two threads at once when stdout
                // and stderr lines arrive together, and received may be called with null when a
                // stream closes.
                process.OutputDataReceived += (sender, arg) => { lock (sync) received(arg.Data); };
                process.ErrorDataReceived  += (sender, arg) => { lock (sync) received(arg.Data); };

                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // With asynchronous reads, this wait also lets the redirected streams finish, so
                // the callbacks have run before the exit code is returned.
                process.WaitForExit();

                return process.ExitCode;
            }
        }

        public static int RunProcessAsSuperUser(string command, string args, out string output)
        {
            output = string.Empty;

            using (var process = new Process())
            {
                process.EnableRaisingEvents = false;

                process.StartInfo.FileName               = "/usr/bin/sudo";
                // The command and its arguments become sudo's arguments, joined by spaces; command
                // ls with args -l gives " ls -l ".
                process.StartInfo.Arguments              = $" {command} {args} ";
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.CreateNoWindow         = true;
                process.StartInfo.UseShellExecute        = false;

                process.Start();
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                return process.ExitCode;
            }
        }
    }

}
