using Flash.Common.ServiceResponse;
using Flash.DataModel.Profile;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;
using Flash.Module.Common.States;
using System.Net;
using System.Net.Sockets;
using Talbetra.Flash.Driver.Arm;
using Xunit;

namespace Flash.UIService.Tests.Modules;

[Collection("Config")]
public class ImagerModuleTests : IClassFixture<ModulesFixture>
{
    private readonly ModulesFixture _fixture;

    public ImagerModuleTests(ModulesFixture fixture) => _fixture = fixture;

    [Fact]
    public void SetsExposureAndGainLightsTheLedRotatesTheFiltersAndCaptures()
    {
        var imager = _fixture.Imager();
        imager.Initialize();
        imager.Home();
        Assert.Equal(ModuleState.Ready, imager.CurrentState);

        imager.SetCaptureExposure(imager.MinExposureDuration + 1);
        imager.SetCaptureGain(imager.MinGain);
        imager.SetLightSourcePower(50);
        var times = imager.RotateLedAndCamFilterTo(OpticalFilter.ROX);
        imager.CaptureImage(out var frame);

        Assert.Equal(imager.MinExposureDuration + 1, imager.GetCaptureExposure(), 3);
        Assert.Equal(imager.MinGain, imager.GetCaptureGain(), 3);
        Assert.Equal(50, imager.GetLightSourcePower(), 1);
        Assert.Equal(180, imager.OpticalFilterArm.Motors[ArmAxes.X].Position, 1);
        Assert.Equal(new[] { ArmAxes.X, ArmAxes.Y }, times.Keys.OrderBy(k => k));
        Assert.NotNull(frame);
        Assert.Equal(ModuleState.Ready, imager.CurrentState);
    }

    [Fact]
    public void LiveStreamingStartedAgainAfterItsPortWasTakenListens()
    {
        var imager = _fixture.Imager();
        imager.Initialize();
        imager.Home();
        var taken = new TcpListener(IPAddress.Any, 0);
        taken.Start();
        var port = ((IPEndPoint)taken.LocalEndpoint).Port;
        imager.StartLiveStreaming(port);
        Thread.Sleep(1000);
        taken.Stop();

        imager.StartLiveStreaming(port);
        try
        {
            using var viewer = new TcpClient();
            Assert.True(SpinWait.SpinUntil(() =>
            {
                try { viewer.Connect(IPAddress.Loopback, port); return true; }
                catch (SocketException) { Thread.Sleep(100); return false; }
            }, 5000));
        }
        finally
        {
            imager.StopLiveStreaming();
        }
    }

    [Fact]
    public void ExposureOutsideTheCameraRangeIsRefused()
    {
        var imager = _fixture.Imager();
        imager.Initialize();
        imager.Home();

        var ex = Assert.Throws<ServiceResponseException>(() => imager.SetCaptureExposure(imager.MaxExposureDuration + 1));
        Assert.Equal(ServiceResponseCode.CameraExposureOutOfRange, ex.ResponseCode);
    }
}
