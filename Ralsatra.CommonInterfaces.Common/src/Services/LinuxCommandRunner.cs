/*
 * Runs a Linux command line by handing it to /bin/bash with the -c option.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models;
using Ralsatra.CommonInterfaces.Common.Models.Interfaces;

namespace Ralsatra.CommonInterfaces.Common.Services
{
    public class LinuxCommandRunner : BaseCommandRunner, ILinuxCommandRunner
    {
        private const string BASH_PATH = "/bin/bash";

        public LinuxCommandRunner(ILogger<BaseCommandRunner> logger) : base(logger)
        {
        }
        
        public Task<CommandResult> Run(string command)
        {
            // The command is one ArgumentList element, passed unsplit to bash; the argument string
            // must stay empty.
            return Run(string.Empty, BASH_PATH, "-c", command);
        }
    }
}
