using System.Runtime.InteropServices;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient.Dto
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SpinCameraParamBoolean
    {
        [MarshalAs(UnmanagedType.I1)]
        public bool Value;

        public override string ToString() => $"Value={Value}";
    }
}
