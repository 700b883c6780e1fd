/*
 * Runs a Windows command line through cmd.exe, which exits after the command completes.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models;
using Ralsatra.CommonInterfaces.Common.Models.Interfaces;

namespace Ralsatra.CommonInterfaces.Common.Services
{
    public class WindowsCommandRunner : BaseCommandRunner, IWindowsCommandRunner
    {
        public WindowsCommandRunner(ILogger<BaseCommandRunner> logger) : base(logger)
        {
        }
        
        public Task<CommandResult> Run(string command)
        {
            // The command is joined into one argument string after /c, with an empty argument
            // list.
            return Run($"/c {command}", "cmd.exe");
        }
    }
}
