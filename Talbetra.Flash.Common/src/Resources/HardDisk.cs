/*
 * Reports whether a drive has more free space than a required amount. The constructor fixes the
 * drive and the requirement in bytes. Each GetResourceStatus call reads the free space once and
 * returns a status object whose properties all derive from that snapshot and the requirement.
 */
namespace Talbetra.Flash.Common.Resources {
    using System.IO;

    using Talbetra.Common.Utility;

    public class HardDisk : IResource {
        public static HardDisk Instance;

        private long _requiredSpace;
        private DriveInfo      _driveInfo;
        public HardDisk(string driveName, int requiredSpaceGb = 4) {
            _driveInfo               = new DriveInfo(driveName);
            // Converts gigabytes to bytes in long arithmetic, since 1024L makes the product long.
            // The default 4 gives 4,294,967,296 bytes, beyond int's range.
            _requiredSpace        = 1024L * requiredSpaceGb;
            _requiredSpace *= 1024;
            _requiredSpace *= 1024;
        }

        public IResourceStatus GetResourceStatus() {
            var availableSpace = this.GetFreeSpace();
            return new HardDiskResourceStatus(availableSpace, _requiredSpace);
        }

        private double GetFreeSpace() {
            // AvailableFreeSpace is the space usable by the current user, which can be less than
            // the drive's total free space when quotas apply.
            return this._driveInfo.AvailableFreeSpace;
        }

        public override string ToString() {
            return string.Format("Temp Disk Space: free space = {0}", DataFormat.BestFit(this.GetFreeSpace()));
        }

        private class HardDiskResourceStatus : IResourceStatus {
            private double _availableSpace;
            private double _requiredSpace;

            public HardDiskResourceStatus(double availableSpace, double requiredSpace) {
                this._availableSpace = availableSpace;
                this._requiredSpace  = requiredSpace;
            }

            public string Name {
                get {
                    return "disk space";
                }
            }

            public bool Available {
                get {
                    // The comparison is strict, so free space exactly equal to the requirement
                    // counts as unavailable.
                    return this._availableSpace > this._requiredSpace;
                }
            }

            /// <summary>
            /// No separate recovery margin: recovery uses the same test as availability.
            /// </summary>
            public bool Recovered {
                get {
                    return this.Available;
                }
            }

            public string ResourceRequired {
                get {
                    return DataFormat.BestFit(this._requiredSpace);
                }
            }

            public string ResourceFree {
                get {
                    return DataFormat.BestFit(this._availableSpace);
                }
            }

            public string CurrentResourceInfo {
                get {
                    return string.Format("Curent Disk Space: free space: {0}.", this.ResourceFree);
                }
            }

            public string AdditionalResourceRequired {
                get {
                    // Clamped at zero. For example, 3 GB free against 4 GB required reports 1 GB,
                    // and any surplus reports 0.
                    var sizeRequired = System.Math.Max(0, this._requiredSpace - this._availableSpace);
                    return DataFormat.BestFit(sizeRequired);
                }
            }
        }
    }
}
