/*
 * Parses one line of /proc/<pid>/stat into the process id, the command name in parentheses and the
 * process state. When parsing fails, the error goes to the console and the properties not yet set
 * keep their defaults, so no exception reaches the caller.
 */
using System;

namespace Flash.Utils.Processes
{
    public class ProcessStat
    {
        internal ProcessStat(string procLine)
        {
            try
            {
                // The name may itself contain spaces or parentheses, so the first '(' and the last
                // ')' mark its ends, and the first field after the last ')' is the state. Example:
                // 123 (my app) S 1 gives PID 123, FileName (my app) and InterruptableWait.
                int open = procLine.IndexOf('(');
                int close = procLine.LastIndexOf(')');
                var fields = procLine.Substring(close + 1).Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);

                PID = Convert.ToInt32(procLine.Substring(0, open).Trim());
                // FileName keeps both parentheses; callers trim them.
                FileName = procLine.Substring(open, close - open + 1);

                switch (fields[0][0])
                {
                    case 'R':
                        State = ProcessState.Running;
                        break;
                    case 'S':
                        State = ProcessState.InterruptableWait;
                        break;
                    case 'D':
                        State = ProcessState.UninterruptableDiskWait;
                        break;
                    case 'Z':
                        State = ProcessState.Zombie;
                        break;
                    case 'T':
                        State = ProcessState.Traced;
                        break;
                    case 'W':
                        State = ProcessState.Paging;
                        break;
                    // These letters, and any letter not listed, leave State at its default value.
                    case 'U':
                    case 'V':
                    case 'X':
                    case 'Y':
                        break;
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("Stat parse exception: " + e.Message);
            }
        }

        public int PID { get; }
        public ProcessState State { get; }
        public string FileName { get; }
    }
}
