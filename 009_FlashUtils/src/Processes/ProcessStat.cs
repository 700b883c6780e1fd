using System;

namespace Flash.Utils.Processes
{
    public class ProcessStat
    {
        internal ProcessStat(string procLine)
        {
            try
            {
                var fields = procLine.Split(new char[]{' '});

                PID = Convert.ToInt32(fields[0]);
                FileName = fields[1];

                switch (fields[2][0])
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
