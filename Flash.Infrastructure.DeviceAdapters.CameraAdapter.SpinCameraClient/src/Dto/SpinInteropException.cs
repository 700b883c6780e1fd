using System;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient.Dto
{
    /// <summary>
    /// A camera call that failed twice: the position of the call in its batch and its result code.
    /// </summary>
    public class SpinInteropException : Exception
    {
        public SpinInteropException(string message, int index, int result) : base(message)
        {
            Index = index;
            Result = result;
        }

        public int Index { get; }

        public int Result { get; }
    }
}
