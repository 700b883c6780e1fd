/*
 * Locates, searches, copies and ejects mounted disks on Linux. GetDisk and GetRemovableDisks read
 * DriveInfo mount points, and any mount under /media counts as removable. FindDirectory and
 * CopyDirectory walk directory trees. SafelyRemoveDisk shells out through ProcessUtility to
 * findmnt, sync and udisksctl in that order. The methods are static and share only the logger.
 */
namespace Talbetra.Flash.Common.Linux {
	using global::Flash.Utils.Processes;
	using Talbetra.Flash.Common.Logger;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System.Threading;

	public class DiskUtility {
		private static DefaultLogger Log = DefaultLogger.Instance;

		/// <summary>
		/// Returns the drive whose mount name is the longest prefix of path, or null when none
		/// matches. For example, with path /media/usb/data and drives / and /media/usb, the second
		/// wins because 10 &gt; 1 characters.
		/// </summary>
		public static DriveInfo GetDisk(string path) {
			if (path == null) {
				throw new ArgumentNullException();
			}

			if (path == string.Empty) {
				throw new ArgumentException("Path cannot be empty", "path");
			}

			// Only directories pass this check, so a path naming a file also throws here.
			if (!Directory.Exists(path)) {
				throw new ArgumentException($"Path does not exist (path: {path})", "path");
			}

			DriveInfo result = null;

			foreach (DriveInfo disk in DriveInfo.GetDrives()) {
				if (!path.StartsWith(disk.Name)) {
					continue;
				}

				if (result == null || disk.Name.Length > result.Name.Length) {
					result = disk;
				}
			}

			return result;
		}

		/// <summary>
		/// Uses the same /media prefix rule that SafelyRemoveDisk requires, so a disk returned here
		/// passes that method's check.
		/// </summary>
		public static List<DriveInfo> GetRemovableDisks() {
			return DriveInfo.GetDrives()
				.Where(d => d.Name.StartsWith("/media"))
				.ToList();
		}

		/// <summary>
		/// maxDepth counts levels below path: 1 searches only its direct subdirectories, and 2 also
		/// searches their children. name is a GetDirectories search pattern, so wildcards apply.
		/// </summary>
		public static List<string> FindDirectory(string path, string name, int maxDepth = 1) {
			return FindDirectory(path, name, maxDepth, 1, null);
		}

		/// <summary>
		/// Recursive worker. Every call appends to the one shared result list and returns it, so
		/// the matches from each level land in a single list.
		/// </summary>
		private static List<string> FindDirectory(string path, string name, int maxDepth = 1, int depth = 1, List<string> result = null) {
			Log.LogMethodWithInfo($"Searching {path}");

			if (result == null) {
				result = new List<string>();
			}

			var directories = Directory.GetDirectories(path, name, SearchOption.TopDirectoryOnly);
			result.AddRange(directories);
			// ToList only forces the lazy SelectMany to run the recursion. Its value is discarded
			// because the matches are already in result.
			if (depth < maxDepth) {
				Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly)
					.SelectMany(d => FindDirectory(d, name, maxDepth, depth + 1, result))
					.ToList();
			}

			return result;
		}

		/// <summary>
		/// Collects the whole source tree first and creates all directories before any file, so
		/// each file's parent exists. It then copies the files, overwriting existing ones.
		/// Cancellation is checked before each item, so a cancelled copy leaves the work already
		/// done in place.
		/// </summary>
		public static void CopyDirectory(string sourcePath, string destinationPath, Action<string, bool> callback, CancellationToken token) {
			token.ThrowIfCancellationRequested();

			string[] directories = Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories);
			string[] files = Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories);

			token.ThrowIfCancellationRequested();
			Directory.CreateDirectory(destinationPath);

			// Maps a source path to the destination by replacing the first occurrence of the
			// escaped source path. For example, source /media/usb/app and destination /opt/app
			// turn /media/usb/app/bin/x into /opt/app/bin/x.
			Regex sourceRegex = new Regex(Regex.Escape(sourcePath), RegexOptions.Compiled);
			foreach (string directory in directories) {
				token.ThrowIfCancellationRequested();

				string destination = sourceRegex.Replace(directory, destinationPath, 1);
				Directory.CreateDirectory(destination);

				Log.LogMethodWithInfo($"Created directory {destination}");
				// The flag tells the callback whether destination is a directory (true) or a file
				// (false).
				callback(destination, true);
			}

			foreach (string file in files) {
				token.ThrowIfCancellationRequested();

				string destination = sourceRegex.Replace(file, destinationPath, 1);
				File.Copy(file, destination, true);

				Log.LogMethodWithInfo($"Copied file to {destination}");
				callback(destination, false);
			}
		}

		/// <summary>
		/// Each failing step throws InvalidOperationException and stops before the later steps run.
		/// </summary>
		public static void SafelyRemoveDisk(DriveInfo disk) {
			bool isDiskRemovable = disk.Name.StartsWith("/media");
			if (!isDiskRemovable) {
				throw new ArgumentException($"Not removable disk (path: {disk.Name})", "disk");
			}

			// The block device is looked up while the mount point still resolves. The later
			// udisksctl calls address the device, not the path.
			int exitCode = ProcessUtility.RunProcess("findmnt", $"'{EscapeSingleQuoted(disk.Name)}' -no source", out string stdout);
			if (exitCode != 0) {
				throw new InvalidOperationException($"Cannot determine block device (path: {disk.Name})");
			}
			string diskBlockDevice = stdout.Trim();

			// Flushes pending writes before the unmount.
			exitCode = ProcessUtility.RunProcess("sync", string.Empty, out stdout);
			if (exitCode != 0) {
				throw new InvalidOperationException($"Cannot sync disk (path: {disk.Name})");
			}

			exitCode = ProcessUtility.RunProcess("udisksctl", $"unmount -b '{diskBlockDevice}'", out stdout);
			if (exitCode != 0) {
				throw new InvalidOperationException($"Cannot unmount disk (path: {disk.Name}, block device: {diskBlockDevice})");
			}

			// A failing id call is treated like non-root: the disk is not powered off and only a
			// log line is written.
			exitCode = ProcessUtility.RunProcess("id", $"-u", out stdout);
			stdout = stdout.Trim();

			// Only root can power off disk
			if (exitCode == 0 && stdout == "0") {
				exitCode = ProcessUtility.RunProcess("udisksctl", $"power-off -b '{diskBlockDevice}'", out stdout);
				if (exitCode != 0) {
					throw new InvalidOperationException($"Cannot power off disk (path: {disk.Name}, block device: {diskBlockDevice})");
				}
			}
			else {
				Log.LogMethodWithInfo($"Not running as root, unable to power off disk (path: {disk.Name}, block device: {diskBlockDevice})");
			}

			Log.LogMethodWithInfo($"Safely removed disk (path: {disk.Name}, block device: {diskBlockDevice})");
		}

		/// <summary>
		/// Returns true only when the HResult equals either value listed below; any other
		/// IOException gives false.
		/// </summary>
		public static bool IsDiskFull(IOException ex) {
			//		Mono			-2147024857
			//		.Net			-2147024784
			return ex.HResult == -2147024857 || ex.HResult == -2147024784;
		}

		/// <summary>
		/// Turns each ' into '\'' so the value stays one shell word inside single quotes; for
		/// example, it's becomes it'\''s. A null value stays null.
		/// </summary>
		private static string EscapeSingleQuoted(string value) {
			return value?.Replace("'", "'\\''");
		}
	}
}
