using System.Runtime.InteropServices;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient.Dto
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SpinCameraParamInteger
    {
        public uint Value;
        public uint Min;
        public uint Max;

        public override string ToString() => $"Value={Value}, Min={Min}, Max={Max}";
    }
}
