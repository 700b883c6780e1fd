/*
 * Runs file-system changes through ProcessUtility's superuser path so they can reach locations the
 * process itself may not write. Each method returns the command's exit code, with 0 meaning
 * success, and leaves error handling to the caller.
 */
namespace Talbetra.Flash.Common.Linux {
	using global::Flash.Utils.Processes;
	using Talbetra.Common.Utility;
	using System;
	using System.IO;

	public static class ElevatedCommandUtility {
		/// <summary>
		/// Writes contents to a randomly named file in /dev/shm as the current user, then moves it
		/// over path with a superuser mv -f. A null path throws InvalidOperationException.
		/// </summary>
		public static int FileWriteAllText(string path, string contents) {
			var fileName = Path.GetFileName(path);
			var dirName = Path.GetDirectoryName(path);
			var tempFile = Path.Combine("/dev/shm", (fileName ?? throw new InvalidOperationException()) + "." + Path.GetRandomFileName());
			// CreateNew makes the write fail rather than reuse an existing temp file.
			using (var stream = new FileStream(tempFile, FileMode.CreateNew, FileAccess.Write))
			using (var writer = new StreamWriter(stream)) {
				writer.Write(contents);
			}
			return Move(tempFile, Path.Combine(dirName ?? string.Empty, fileName));
		}

		public static int Move(string source, string targetDir) {
			Log.LogVerbose($"ElevatedCommand.Move REQ source={source} target={targetDir}");
			var exitCode = ProcessUtility.RunProcessAsSuperUser("mv", $"-f \"{source}\" \"{targetDir}\"", out var stdout);
			Log.LogVerbose($"ElevatedCommad.Move RES exitCode={exitCode} stdout={stdout}");
			return exitCode;
		}

		/// <summary>
		/// Runs plain mkdir, so the parent must already exist and an existing directory gives a
		/// nonzero code.
		/// </summary>
		public static int CreateDirectory(string path) {
			Log.LogVerbose($"ElevatedCommand.CreateDirectory REQ path={path}");
			var exitCode = ProcessUtility.RunProcessAsSuperUser("mkdir", $"\"{path}\"", out var stdout);
			Log.LogVerbose($"ElevatedCommand.CreateDirectory RES exitCode={exitCode} stdout={stdout}");
			return exitCode;
		}

		public static int CreateElevated(this DirectoryInfo directory) {
			return CreateDirectory(directory.FullName);
		}
	}
}
