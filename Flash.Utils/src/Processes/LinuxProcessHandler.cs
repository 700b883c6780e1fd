/*
 * Lists and controls Linux processes through /proc. GetProcesses walks the numeric /proc entries,
 * parses each stat file into a ProcessStat, and wraps the process in a handler that carries its
 * state and name; mono processes take their name from the command line. GetProcessesByName filters
 * that list. Start launches a new process, while Kill and HasExited forward to the underlying
 * System.Diagnostics.Process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Flash.Utils.Processes
{
    public class LinuxProcessHandler
    {
        private readonly System.Diagnostics.Process? _process;

        /// <summary>
        /// Starts fileName as a new process; Id is 0 if Process.Start returns no process object.
        /// </summary>
        private LinuxProcessHandler(string fileName)
        {
            _process = System.Diagnostics.Process.Start(fileName);
            Id = _process?.Id ?? 0;
        }

        /// <summary>
        /// GetProcessById throws ArgumentException when no process has this id; GetProcesses
        /// catches that for processes that exit during the scan.
        /// </summary>
        private LinuxProcessHandler(int pid)
        {
            Id = pid;
            _process = System.Diagnostics.Process.GetProcessById(pid);
            if (_process == null)
            {
                Console.WriteLine("GetProcessById returned null");
            }
        }

        public int Id { get; }

        /// <summary>
        /// Set only by GetProcesses; handlers from Start keep the default state and a null name.
        /// </summary>
        public ProcessState ProcessState { get; private set; }

        public string ProcessName { get; private set; }

        public bool HasExited => _process.HasExited;

        public static LinuxProcessHandler[] GetProcesses()
        {
            var result = new List<LinuxProcessHandler>();

            // Only directory names that parse as integers are process ids; all other /proc entries
            // are skipped.
            foreach (var dir in Directory.GetDirectories("/proc"))
            {
                var name = Path.GetFileName(dir);
                if (!int.TryParse(name, out int pid))
                {
                    continue;
                }

                // A missing or unreadable stat file gives null, and the entry is skipped.
                var stat = GetStat(pid);
                if (stat == null)
                {
                    continue;
                }

                LinuxProcessHandler process;
                try
                {
                    process = new LinuxProcessHandler(stat.PID);
                }
                catch (ArgumentException)
                {
                    // Process exited after its stat file was read
                    continue;
                }
                // State comes from the stat line that was read before the handler was built.
                process.ProcessState = stat.State;

                // For mono, the program is the second NUL-separated command-line argument,
                // stripped of its directory; if there is no second argument the name is empty.
                if (stat.FileName == "(mono)")
                {
                    // Is C# application:
                    // look for command line for the real program name then
                    var cmdline = GetCommandLine(stat.PID);
                    process.ProcessName = cmdline.Length > 1 ? Path.GetFileName(cmdline[1]) : String.Empty; // Return app name
                }
                else
                {
                    // Other processes keep the stat name with its parentheses trimmed, so (bash)
                    // becomes bash.
                    process.ProcessName = stat.FileName.Trim(new char[]{'(', ')'});
                }

                result.Add(process);
            }

            return result.ToArray();
        }

        public static LinuxProcessHandler[] GetProcessesByName(string processName)
        {
            // Case-sensitive substring match, so app also matches myapp.
            return GetProcesses().Where(p => p.ProcessName.Contains(processName)).ToArray();
        }

        public void Kill()
        {
            _process.Kill();
        }

        public static LinuxProcessHandler Start(string fileName)
        {
            var process = new LinuxProcessHandler(fileName);
            return process;
        }

        private static string[] GetCommandLine(int pid)
        {
            using (var commandLine = File.OpenText($"/proc/{pid}/cmdline"))
            {
                var line = commandLine.ReadToEnd();
                // new char[1] holds a single NUL character, which is the separator in cmdline;
                // dropping empty entries keeps the trailing NUL from adding an entry.
                var split = line.Split(new char[1], StringSplitOptions.RemoveEmptyEntries) ;
                return split;
            }
        }

        private static ProcessStat GetStat(int pid)
        {
            try
            {
                string statFilePath = $"/proc/{pid}/stat";
			    if (!File.Exists(statFilePath)) 
                {
                    return null;
                }

                var process = new LinuxProcessHandler(pid);
                using (var statFile = File.OpenText(statFilePath))
                {
                    var line = statFile.ReadToEnd();
                    return new ProcessStat(line);
                }
            }
            catch(Exception e)
            {
                // Any exception while checking or reading the stat file is written to the console
                // and treated as no stat.
                Console.WriteLine("Stat Exception: " + e.Message);
                return null;
            }
        }
    }

}
