/*
 * Measures the current process's virtual memory against two configured free-space thresholds and
 * returns status snapshots for callers deciding whether work may continue. One shared
 * ProcessVirtualMemory reads the thresholds once, when it is first used. Each GetResourceStatus
 * call refreshes the process counters and wraps them, together with the thresholds, in a new
 * status object that computes free space, availability and recovery on demand. By default the
 * recovery threshold is larger than the working threshold, so a process that ran short must free
 * more than the minimum before it counts as recovered.
 */
using System.Diagnostics;
using Talbetra.Common.Utility;

namespace Talbetra.Flash.Common.Resources
{
    public class ProcessVirtualMemory : IResource
    {
        private static ProcessVirtualMemory _instance;

        public static ProcessVirtualMemory Instance
        {
            get { return _instance ?? (_instance = new ProcessVirtualMemory()); }
        }

        /// <summary>
        /// Process caches its counters, so every method here calls Refresh before reading the
        /// sizes.
        /// </summary>
        private readonly Process _process = Process.GetCurrentProcess();

        private float _minimumVirtualMemoryAvailable;
        private float _minimumVirtualMemoryAvailableForRecovery;

        private ProcessVirtualMemory()
        {
            ReadProperties();
            Log.LogInfo("Initialized ProcessVirtualMemory: _minimumVirtualMemoryAvailable={0:F2}; _minimumVirtualMemoryAvailableForRecovery={1:F2}",
                DataFormat.BestFit(_minimumVirtualMemoryAvailable), DataFormat.BestFit(_minimumVirtualMemoryAvailableForRecovery));
        }

        private void ReadProperties()
        {
            PropertyFile appSettings = AppSettings.Instance;
            // Settings are given in GB and stored in bytes, so the default 0.3 becomes about 322
            // million after the long cast drops the fraction. A setting of 2 GB or more also
            // fits that cast.
            _minimumVirtualMemoryAvailable = (long)(((AbstractPropertySource)appSettings).GetValue<float>("MinimumVirtualMemoryAvailableInGB", 0.3f) * 1024 * 1024 * 1024);
            _minimumVirtualMemoryAvailableForRecovery = (long)(((AbstractPropertySource)appSettings).GetValue<float>("MinimumVirtualMemoryAvailableForRecoveryInGB", 0.35f) * 1024 * 1024 * 1024);
        }

        public string GetVMInfo()
        {
            _process.Refresh();
            return string.Format("Current VirtualMemorySize: {0:F2}. (Peak: {1:F2})", DataFormat.BestFit(_process.VirtualMemorySize64), DataFormat.BestFit(_process.PeakVirtualMemorySize64));
        }

        public static void LogVMInfo(string logPrefix = "")
        {
            // Adds ": " only when a prefix is given, so "Load" yields "Load: Current
            // VirtualMemorySize: ..." and an empty prefix yields the memory info alone.
            Log.LogInfo("{0}{1}{2}", logPrefix, string.IsNullOrEmpty(logPrefix) ? "" : ": ", Instance.GetVMInfo());
        }

        public IResourceStatus GetResourceStatus()
        {
            _process.Refresh();
            var resource = new ProcessVirtualMemoryResourceStatus(_process.VirtualMemorySize64, _minimumVirtualMemoryAvailable,
                _minimumVirtualMemoryAvailableForRecovery, _process.PeakVirtualMemorySize64);
            return resource;
        }

        private class ProcessVirtualMemoryResourceStatus : IResourceStatus
        {
            /// <summary>
            /// Free space is measured against int.MaxValue bytes, about 2 GB, so free space equals
            /// 2147483647 minus the memory in use, whatever the machine actually has.
            /// </summary>
            private static float _virtualMemoryTotalSize = int.MaxValue;
            private static string _name = "Process virtual memory";
            private float _virtualMemoryInUse;
            private readonly long _peakVirtualMemoryInUse;
            /// <summary>
            /// These fields are static, so each new status rewrites them for every existing status.
            /// The singleton always passes the same values read at startup, so all statuses see the
            /// same thresholds.
            /// </summary>
            private static float _minimumVirtualMemoryAvailable;
            private static float _minimumVirtualMemoryAvailableForRecovery;

            public string Name { get { return _name; } }

            /// <summary>
            /// Example with the defaults: 1.8 GB in use leaves about 215 million bytes free. That
            /// is below about 322 million, so Available is false, and Recovered, which needs more
            /// than about 376 million, is false too.
            /// </summary>
            public bool Available { get { return (_virtualMemoryTotalSize - _virtualMemoryInUse) > _minimumVirtualMemoryAvailable; } }
            public bool Recovered { get { return (_virtualMemoryTotalSize - _virtualMemoryInUse) > _minimumVirtualMemoryAvailableForRecovery; } }
            public string ResourceRequired { get { return Format(_minimumVirtualMemoryAvailableForRecovery); } }
            public string ResourceFree { get { return Format(_virtualMemoryTotalSize - _virtualMemoryInUse); } }
            public string CurrentResourceInfo { get { return string.Format("Curent Process Virtual Memory Size: {0}. (Peak: {1})", ResourceFree, Format(_peakVirtualMemoryInUse)); } }
            public string AdditionalResourceRequired
            {
                get
                {
                    // Clamped at zero once recovered. In the example above, it reports roughly 376
                    // million minus 215 million, about 161 million bytes still to free.
                    float additionalRequiredvm = System.Math.Max(0, _minimumVirtualMemoryAvailableForRecovery - (_virtualMemoryTotalSize - _virtualMemoryInUse));
                    return Format(additionalRequiredvm);
                }
            }

            private string Format(float vmUse)
            {
                return string.Format("{0:F2}", DataFormat.BestFit(vmUse));
            }

            public ProcessVirtualMemoryResourceStatus(float virtualMemoryInUse, float minimumVirtualMemoryAvailable,
                float minimumVirtualMemoryAvailableForRecovery, long peakVirtualMemoryInUse)
            {
                _virtualMemoryInUse = virtualMemoryInUse;
                _minimumVirtualMemoryAvailable = minimumVirtualMemoryAvailable;
                _minimumVirtualMemoryAvailableForRecovery = minimumVirtualMemoryAvailableForRecovery;
                _peakVirtualMemoryInUse = peakVirtualMemoryInUse;
            }
        }
    }
}
