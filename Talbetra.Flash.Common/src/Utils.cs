/*
 * Static helpers that report free space and the volume label of the drive holding a path, build a
 * system description chosen by runtime, and hash and verify passwords with BCrypt. The disk
 * helpers resolve the drive root through GetRootPath, which logs and returns null for an invalid
 * path. They return -1 or an empty string when there is no root or the drive is not ready.
 */
using System;
using System.IO;
using BCrypt.Net;
using Talbetra.Common.Utility;

namespace Talbetra.Flash.Common
{
    public class Utils
    {
        public static bool GetAvailableDiskSpace(string directoryName, out ulong freeBytesAvailable)
        {
            var result = GetAvailableDiskSpace(directoryName);

            // -1 is the failure sentinel. It maps to false with zero bytes.
            bool getSuccess = (result != -1);
            freeBytesAvailable = (ulong)(getSuccess ? result : 0);

            return getSuccess;
        }

        public static long GetAvailableDiskSpace(string absolutePath)
        {
            var rootPath = GetRootPath(absolutePath);
            // A relative path has an empty root and ends here with -1.
            if (string.IsNullOrEmpty(rootPath)) return -1;

            var driveInfo = new DriveInfo(rootPath);
            if (!driveInfo.IsReady) return -1;

            return driveInfo.AvailableFreeSpace;
        }

        public static string GetDiskVolumeName(string absolutePath)
        {
            var rootPath = GetRootPath(absolutePath);
            if (string.IsNullOrEmpty(rootPath)) return string.Empty;

            var driveInfo = new DriveInfo(rootPath);
            if (!driveInfo.IsReady) return string.Empty;

            // The result has the form "Label (Name)"; an empty label gives " (Name)".
            return string.Format("{0} ({1})", driveInfo.VolumeLabel, driveInfo.Name);
        }

        public static string GetSystemInformation()
        {
            // Mono uses the /proc-based LinuxSystemInfo. Any other runtime goes through
            // EnvironmentSettings.
            return IsRunningOnMono()
                    ? new LinuxSystemInfo().ToString()
                    : string.Format("System Information: {0}", new EnvironmentSettings(AssemblyUtil.GetApplicationAssembly()).GetSystemInfo());
        }

        public static bool IsRunningOnMono()
        {
            return Type.GetType("Mono.Runtime") != null;
        }

        public static string HashBCrypt(string password)
        {
            // HashPassword creates a random salt and stores it, with the cost, inside the returned
            // string.
            var hash = BCrypt.Net.BCrypt.HashPassword(password);
            return hash;
        }

        public static bool VerifyBcrypt(string password, string hash)
        {
            // Verify reads the salt and cost from the stored hash, so only the password and that
            // string are needed.
            return BCrypt.Net.BCrypt.Verify(password, hash, enhancedEntropy: false, hashType: HashType.SHA384);
        }

        /// <summary>
        /// Flags lets the members be OR-ed: ES_CONTINUOUS | ES_SYSTEM_REQUIRED is 0x80000001.
        /// </summary>
        [Flags]
        public enum EXECUTION_STATE : uint
        {
            ES_AWAYMODE_REQUIRED = 0x00000040,
            ES_CONTINUOUS = 0x80000000,
            ES_DISPLAY_REQUIRED = 0x00000002,
            ES_SYSTEM_REQUIRED = 0x00000001,
        };

        private static string GetRootPath(string absolutePath)
        {
            try
            {
                // GetPathRoot returns "" for a relative path and null for null. Callers treat both
                // as failure through IsNullOrEmpty.
                return Path.GetPathRoot(absolutePath);
            }
            catch (ArgumentException e)
            {
                Log.LogException("Exception occured during calling GetRootPath method.", e);
                return null;
            }
        }
    }
}
