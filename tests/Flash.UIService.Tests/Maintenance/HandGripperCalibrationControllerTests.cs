using System.Net;
using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.NorvoLio.Client.Permissions;
using Flash.Storages.Registrations;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

public class HandGripperCalibrationControllerTests
{
    private readonly (IHandGripperCalibrationService Service, Recorder<IHandGripperCalibrationService> Recorder) _gripper = Recorder<IHandGripperCalibrationService>.Create();
    private readonly (IAuditTrailService Service, Recorder<IAuditTrailService> Recorder) _audit = Recorder<IAuditTrailService>.Create();

    private MaintenanceHost Host()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        return new(s => s.AddSingleton(_gripper.Service).AddSingleton(_audit.Service).AddCacheService());
    }

    [Fact]
    public async Task ActivatedPositionParametersComeFromTheHandSettings()
    {
        using var host = Host();

        var payload = (await MaintenanceHost.Json(await host.Client(NorvoLioPermission.ManagementWorklistWrite)
            .GetAsync("api/calibration/hand-gripper/activated-position-params")))["payload"]!;

        Assert.Equal((8.0, 13.0), ((double)payload["activatedPosition"], (double)payload["maxActivatedPosition"]));
    }

    [Fact]
    public async Task GripThenSaveAuditsTheSettingsFile()
    {
        _gripper.Recorder.Answers["GetHandModuleName"] = "Hand";
        _gripper.Recorder.Answers["SaveActivatedPosition.fileName"] = "Config/Hand.json";
        _gripper.Recorder.Answers["SaveActivatedPosition.fileContent"] = "{}";
        using var host = Host();
        var client = host.Client(NorvoLioPermission.ManagementWorklistWrite);

        await MaintenanceHost.Json(await client.PostAsync("api/calibration/hand-gripper/grip", MaintenanceHost.Body(12.5)));
        var save = await MaintenanceHost.Json(await client.PostAsync("api/calibration/hand-gripper/save", MaintenanceHost.Body(12.5)));

        Assert.Equal((int)ServiceResponseCode.Ok, (int)save["code"]);
        Assert.Equal(12.5, _gripper.Recorder.Calls.Single(c => c.Method == "GripAsync").Args[0]);
        Assert.Equal(new object[] { "Hand", "Config/Hand.json", "{}" }, Assert.Single(_audit.Recorder.Calls).Args);
    }

    [Fact]
    public async Task FailedSaveIsNotAudited()
    {
        _gripper.Recorder.Answers["SaveActivatedPosition"] = ServiceResponseCode.SaveCalibrationFileFailed;
        using var host = Host();

        var save = await MaintenanceHost.Json(await host.Client(NorvoLioPermission.ManagementWorklistWrite)
            .PostAsync("api/calibration/hand-gripper/save", MaintenanceHost.Body(12.5)));

        Assert.Equal((int)ServiceResponseCode.SaveCalibrationFileFailed, (int)save["code"]);
        Assert.Empty(_audit.Recorder.Calls);
    }

    [Fact]
    public async Task NoTokenIsUnauthorized()
    {
        using var host = Host();
        var client = host.Client();
        client.DefaultRequestHeaders.Authorization = null;

        Assert.Equal(HttpStatusCode.Unauthorized, (await client.PostAsync("api/calibration/hand-gripper/grip", MaintenanceHost.Body(1.0))).StatusCode);
    }
}
