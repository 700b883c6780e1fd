using System.Runtime.InteropServices;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient.Dto
{
    /// <summary>
    /// Reply to a grab: the size of the grabbed image and the settings it was taken with; the
    /// pixels themselves are fetched by the retrieve command.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SpinCameraParamImage
    {
        public uint Size;
        public uint Width;
        public uint Height;
        public double ShutterInMilliseconds;
        public double Gain;
        public double BlackLevel;
        public int AnalogBlackLevelRaw;
        public int DigitalBlackLevelRaw;
        public double AnalogBlackLevel;
        public double DigitalBlackLevel;
        [MarshalAs(UnmanagedType.I1)]
        public bool SharpeningEnable;
        [MarshalAs(UnmanagedType.I1)]
        public bool SharpeningAuto;
        public double Sharpening;
        public double SharpeningThreshold;

        public override string ToString() =>
            $"Size={Size}, Width={Width}, Height={Height}, Shutter={ShutterInMilliseconds}ms, Gain={Gain}";
    }
}
