namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient.Dto
{
    public enum SpinCameraPixelFormat
    {
        Mono8,
        Mono16
    }
}
