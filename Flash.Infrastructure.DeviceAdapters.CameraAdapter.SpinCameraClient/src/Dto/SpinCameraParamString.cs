using System.Runtime.InteropServices;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient.Dto
{
    /// <summary>
    /// Header of a string reply: the byte count of the text that follows it on the stream.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SpinCameraParamString
    {
        public ulong Length;

        public override string ToString() => $"Length={Length}";
    }
}
