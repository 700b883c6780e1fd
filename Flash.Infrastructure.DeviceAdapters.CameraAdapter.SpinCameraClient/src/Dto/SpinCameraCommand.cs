namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient.Dto
{
    /// <summary>
    /// Commands sent to the camera process, each as an int ahead of its arguments.
    /// </summary>
    public enum SpinCameraCommand
    {
        BeginAcquisitionCommand = 1,
        EndAcquisitionCommand = 2,
        ExecuteCommand = 3,
        GetParamStringCommand = 4,
        SetParamEnumerationCommand = 5,
        GetParamEnumerationCommand = 6,
        SetParamIntegerCommand = 7,
        GetParamIntegerCommand = 8,
        SetParamFloat64Command = 9,
        GetParamFloat64Command = 10,
        SetParamBooleanCommand = 11,
        GetParamBooleanCommand = 12,
        CheckParamExistCommand = 13,
        GrabCommand = 14,
        RetrieveCommand = 15,
        ShutdownCommand = 16
    }
}
