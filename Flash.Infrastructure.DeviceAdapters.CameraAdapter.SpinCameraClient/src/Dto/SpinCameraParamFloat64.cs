using System.Runtime.InteropServices;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient.Dto
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SpinCameraParamFloat64
    {
        public double Value;
        public double Min;
        public double Max;

        public override string ToString() => $"Value={Value}, Min={Min}, Max={Max}";
    }
}
