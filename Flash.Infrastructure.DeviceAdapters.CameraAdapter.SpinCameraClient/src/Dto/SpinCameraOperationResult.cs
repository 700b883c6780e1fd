namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient.Dto
{
    /// <summary>
    /// Result codes the camera process returns for each command; 0 is success.
    /// </summary>
    public static class SpinCameraOperationResult
    {
        public const int OperationSuccess = 0;
        public const int OperationFailed = 1;
        public const int NodeNotAvailable = 2;
        public const int NodeNotReadable = 3;
        public const int NodeNotWritable = 4;
    }
}
