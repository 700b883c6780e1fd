using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Core.Simulator;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp;
using Xunit;

namespace Flash.UIService.Tests.DeviceAdapters;

public class CameraTests
{
    private static ICamera CreateShippedCamera()
    {
        var settings = DeviceAdapterFixture.ShippedSetting<CameraSettings>("Imager/Imager.json", "CameraSetting");
        var camera = DeviceAdapterFixture.Services().GetRequiredService<ICameraFactory>().Create(settings);
        camera.Initialize();
        return camera;
    }

    [Fact]
    public void ShippedSettingsCaptureAnImageThatIsSavedAndOpened()
    {
        var camera = CreateShippedCamera();
        camera.SetCaptureExposure(20);
        camera.SetCaptureGain(6);
        var path = Path.Combine(Path.GetTempPath(), $"cam-{Guid.NewGuid():N}.png");

        using (var frame = camera.CaptureImage())
        {
            frame.Save(path, isLinux: true);
        }

        using var image = SKBitmap.Decode(path);
        File.Delete(path);
        Assert.IsType<CameraSimulator>(camera);
        Assert.Equal((1920, 1200), (image.Width, image.Height));
        Assert.True(image.GetPixel(1919, 1199).Red > image.GetPixel(0, 0).Red);
    }

    [Fact]
    public void ExposureAndGainOutsideTheirLimitsAreRefused()
    {
        var camera = CreateShippedCamera();
        camera.SetCaptureExposure(20);

        Assert.Throws<ArgumentOutOfRangeException>(() => camera.SetCaptureExposure(camera.GetMaxCaptureExposure() + 1));
        Assert.Throws<ArgumentOutOfRangeException>(() => camera.SetCaptureGain(camera.GetMinCaptureGain() - 1));
        Assert.Equal(20, camera.GetCaptureExposure());
    }

    [Fact]
    public void PixelsGrowWithExposureAndBinningShrinksTheFrame()
    {
        var camera = CreateShippedCamera();
        camera.SetCaptureBinning(2, BinningMode.Average);
        camera.SetCaptureExposure(1);
        using var dim = camera.CaptureImage();
        camera.SetCaptureExposure(2);
        using var bright = camera.CaptureImage();

        var last = dim.RawData.Length - 1;
        Assert.Equal((960, 600), (dim.Width, dim.Height));
        Assert.InRange(bright.RawData.GetBuffer()[last] - 2 * dim.RawData.GetBuffer()[last], -1, 1);
    }

    [Fact]
    public void LiveStreamingDeliversFramesUntilStopped()
    {
        var camera = CreateShippedCamera();
        var frames = 0;
        using var twoFrames = new CountdownEvent(2);

        camera.StartLiveStreaming(frame =>
        {
            frame.Dispose();
            Interlocked.Increment(ref frames);
            if (!twoFrames.IsSet) twoFrames.Signal();
        });
        Assert.True(twoFrames.Wait(TimeSpan.FromSeconds(30)));
        camera.StopLiveStreaming();
        var afterStop = Volatile.Read(ref frames);
        Thread.Sleep(300);

        Assert.Equal(afterStop, Volatile.Read(ref frames));
    }
}
