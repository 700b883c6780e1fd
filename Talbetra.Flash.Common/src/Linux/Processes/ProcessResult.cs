/*
 * Holds the outcome of one process run. The command is fixed by the constructor, and exit code,
 * timing and output are set once through init accessors in an object initializer.
 */
using System;

namespace Talbetra.Flash.Common.Linux.Processes
{
    public sealed class ProcessResult
    {
        public ProcessResult(string fileName, string arguments)
        {
            FileName  = fileName;
            Arguments = arguments;
        }

        public string FileName  { get; }
        public string Arguments { get; }

        public int      ExitCode { get; init; }
        public DateTime StartedAtUtc { get; init; }
        public TimeSpan ExecutionDuration { get; init; } = TimeSpan.Zero;
        public string   StandardOutput { get; init; } = string.Empty;
        public string   StandardError  { get; init; } = string.Empty;

        /// <summary>
        /// Only exit code 0 counts as success; ProcessLauncher logs any other code as a warning.
        /// </summary>
        public bool IsSuccessExitCode => ExitCode == 0;

        public override string ToString()
        {
            // Shows only the time of day, formatted by the current culture, from the stored UTC
            // value.
            var shortTime = StartedAtUtc.ToShortTimeString();
            return $"{shortTime} -- Exit: {ExitCode} -- {FileName} {Arguments}";
        }
    }
}
