/*
 * Reads and sets the machine's hostname, choosing the command by runtime: hostnamectl on Mono,
 * wmic otherwise. Both paths parse command output with filterCliResult. Errors are reported
 * through the log and the return value rather than thrown.
 */
namespace Talbetra.Flash.Common.Linux {
	using global::Flash.Utils.Processes;
	using Talbetra.Common.Utility;
	using System;
	using System.Linq;
	using System.Text.RegularExpressions;

	public class SystemUtility {
		
		/// <summary>
		/// Exit codes are ignored. Any exception, including too few words in the output, returns
		/// the fixed fallback name.
		/// </summary>
		public static string GetHostname() {
			var hostname = string.Empty;
			try {
				if (IsMono()) {
					ProcessUtility.RunProcess("hostnamectl", "", out var cliResult);
					// Takes word 2 of the flattened output; for example, Static hostname: box1
					// gives box1.
					hostname = filterCliResult(cliResult, 2);
				} else {
					ProcessUtility.RunProcess("wmic", "computersystem get name", out var cliResult);
					hostname = filterCliResult(cliResult, 1);
				}

				return hostname;
			}
			catch (Exception e) {
				Log.LogError("Error occurred during get hostname", e);
				return "Flash-0001";
			}
		}

		/// <summary>
		/// Returns a status string instead of throwing: success, the command's output, an exit-code
		/// message, or an exception's message.
		/// </summary>
		public static string SetHostname(string name) {
			try {
				string result = string.Empty;
				if (IsMono()) {
					var exitCode = ProcessUtility.RunProcess("hostnamectl", $"set-hostname '{EscapeSingleQuoted(name)}'", out var cliResult);
					result = exitCode != 0 ? $"hostnamectl failed with exit code {exitCode}" : string.IsNullOrEmpty(cliResult) ? "success" : cliResult;

					// Update etc/hosts by re-reading etc/hostname
					var newHostname = System.IO.File.ReadAllText("/etc/hostname").Trim();
					ProcessUtility.RunProcess("sed", $" -i 's@^127.0.1.1.*@127.0.1.1\t{newHostname}@' /etc/hosts", out var cliRes);
					if (!string.IsNullOrEmpty(cliRes)) {
						Log.LogWarning("update etc/host failed" + cliRes);
					}
				} else {
					// Windows computer names never contain quotes or command separators
					if (name != null && name.IndexOfAny(new[] { '\'', '"', '&', '|', '<', '>', '^', '%' }) >= 0) {
						// The throw is caught below, so the caller receives this message as the
						// result.
						throw new ArgumentException("Hostname contains invalid characters", nameof(name));
					}
					// The output holds the Name header and the current name; after flattening,
					// word 1 is the current name used in the where clause.
					ProcessUtility.RunProcess("wmic", "computersystem get name", out var hostname);
					ProcessUtility.RunProcess("wmic", $"computersystem where caption='{filterCliResult(hostname, 1)}' rename '{name}'", out var cliResult);
					result = cliResult.ToLower().Contains("success") ? "success" : cliResult;
				}

				return result;
			}
			catch (Exception e) {
				Log.LogError("Error occurred during set hostname", e);
				return e.Message;
			}
		}

		private static bool IsMono() {
			var type = Type.GetType("Mono.Runtime");
			return type != null;
		}

		/// <summary>
		/// Removes tabs, newlines and carriage returns, splits on spaces, drops empty pieces and
		/// returns the word at index. Too few words makes ElementAt throw.
		/// </summary>
		private static string filterCliResult(string cliResult, int index) {
			var linesOrWords = Regex.Replace(cliResult, @"\t|\n|\r", "").Split(' ').Where(s => !string.IsNullOrEmpty(s));
			return linesOrWords.ElementAt(index);
		}

		private static string EscapeSingleQuoted(string value) {
			return value?.Replace("'", "'\\''");
		}
	}
}
