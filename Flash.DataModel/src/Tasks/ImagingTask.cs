/*
 * Wraps an imaging run step as a queueable task, copying its channels and reference channel name.
 * It tracks capture progress: the last hand position, last microplate position, captured-image
 * counter and best Z position per position. The expected image count is the plate's imaging target
 * count times the channel count, plus extra reference captures when no listed channel is a
 * reference channel.
 */
using System.Collections.Generic;
using System.Linq;
using Flash.Common.Coordinate;
using Flash.DataModel.Microplate;
using Flash.DataModel.Plates;
using Flash.DataModel.Profile;
using Flash.DataModel.RunSteps;

namespace Flash.DataModel.Tasks
{
    /// <summary>
    ///     Class that packed an imaging runstep, as well as whether there is a task in progress or in queue about this imaging runstep.
    /// </summary>
    public sealed class ImagingTask : ProgressiveTaskBase
    {
        /// <summary>
        /// Starts empty for each task and is filled as positions are measured.
        /// </summary>
        public IDictionary<MicroplatePos, double> PlateBestZPositions { get; } =
            new Dictionary<MicroplatePos, double>();

        public ImagingTask(ImagingRunStep imagingRunStep, TaskProgressInfo taskProgressInfo, IPlateInfo plateInfo)
            : base(imagingRunStep.Index, imagingRunStep.IsCompleted, taskProgressInfo, plateInfo)
        {
            ImagingChannels = imagingRunStep.ImagingChannels;
            ReferenceChannelName = imagingRunStep.ReferenceChannelName; 
        }

        public string ReferenceChannelName { get; }
        
        public IReadOnlyList<ImagingChannel> ImagingChannels { get; }

        public Position3D LastHandPosition { get; set; }

        public IReadOnlyDictionary<OpticalFilter, double> RelativeLedPowers { get; set; }

        public int CurrentCapturedImage { get; set; }

        public MicroplatePos LastPos { get; set; }

        public int ImagingTargetsCount => PlateInfo.MicroplateReference.CountImagingTargets();

        public int ImagesToCaptureCount
        {
            get
            {
                // Example: three channels, none of them a reference, with ReferenceChannelName
                // "REF2" give 3 + 2 = 5 images per target; 96 targets then give 480.
                var imageNumber = ImagingChannels.Count + GetNumberOfNotIncludedRefChannels();
                return ImagingTargetsCount * imageNumber;
            }
        }

        public override string ToString()
        {
            // Lists one channel per line; a null channel list prints an empty channel section.
            var channels = string.Join(System.Environment.NewLine, ImagingChannels ?? Enumerable.Empty<ImagingChannel>());
            return $"Channels: {channels}";
        }

        private int GetNumberOfNotIncludedRefChannels()
        {
            var isRefChannelIncluded = ImagingChannels.Any(i => i.IsReferenceChannel);
            // A reference channel already in the list adds nothing; otherwise "REF2", compared
            // case-sensitively, adds two captures and any other name, null included, adds one.
            return isRefChannelIncluded ? 0 : ReferenceChannelName == "REF2" ? 2 : 1;
        }
    }
}
