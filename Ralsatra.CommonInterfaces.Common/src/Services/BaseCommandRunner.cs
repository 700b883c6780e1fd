/*
 * Starts an external program with its standard input, output and error redirected, then returns
 * all of its output and error text together in a CommandResult. Arguments come either as one
 * ready-made string or as a list of separate arguments; Process.Start throws if both are
 * non-empty, so callers pick one form.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models;

namespace Ralsatra.CommonInterfaces.Common.Services
{
    public class BaseCommandRunner
    {
        private readonly ILogger<BaseCommandRunner> _logger;

        protected BaseCommandRunner(ILogger<BaseCommandRunner> logger)
        {
            _logger = logger;
        }
        
        protected async Task<CommandResult> Run(string arguments, string fileName, params string[] argumentList)
        {
            _logger.LogInformation($"Running '{fileName}' with arguments '{arguments}{string.Join(" ", argumentList)}'");
            var startInfo = new ProcessStartInfo(fileName, arguments)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };
            foreach (var argument in argumentList)
            {
                startInfo.ArgumentList.Add(argument);
            }
            using var process = new Process { StartInfo = startInfo };
            process.Start();
            // Closing input at once gives the child end-of-file, so a command that reads input
            // does not wait forever.
            process.StandardInput.Close();
            // Both reads start before either is awaited, so a child filling one pipe cannot stall
            // while the other is drained.
            var outputTask = ReadFromStream(process.StandardOutput);
            var errorTask = ReadFromStream(process.StandardError);
            var output = await outputTask;
            var error = await errorTask;
            return new CommandResult { Error = error, Output = output };
        }

        /// <summary>
        /// On a read failure the error is logged and null is returned, so that CommandResult field
        /// becomes null instead of throwing.
        /// </summary>
        private async Task<string> ReadFromStream(StreamReader sr)
        {
            try
            {
                return await sr.ReadToEndAsync();
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Failed to read from StreamReader");
                return null;
            }
        }
    }
}
