using System.Net;
using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.NorvoLio.Client.Permissions;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

public class PrimerRollerCalibrationControllerTests
{
    private readonly (IPrimerRollCalibrationService Service, Recorder<IPrimerRollCalibrationService> Recorder) _roll = Recorder<IPrimerRollCalibrationService>.Create();
    private readonly (IPrimerFillingCalibrationService Service, Recorder<IPrimerFillingCalibrationService> Recorder) _filling = Recorder<IPrimerFillingCalibrationService>.Create();
    private readonly (IAuditTrailService Service, Recorder<IAuditTrailService> Recorder) _audit = Recorder<IAuditTrailService>.Create();

    private MaintenanceHost Host() => new(s =>
    {
        s.AddSingleton(_roll.Service);
        s.AddSingleton(_filling.Service);
        s.AddSingleton(_audit.Service);
    });

    [Fact]
    public async Task StatusMergesFillingAndRollStates()
    {
        _filling.Recorder.Answers["GetCurrentCalibrationState"] = new FillingCalibrationState(true, true, false, ServiceResponseCode.Ok, 1.5);
        _roll.Recorder.Answers["GetCurrentCalibrationState"] = new RollCalibrationState(false, true, false, ServiceResponseCode.RollCalibrationCommandNotFound, null);
        using var host = Host();

        var payload = (await MaintenanceHost.Json(await host.Client(NorvoLioPermission.Flash_Common_AdminFunctions).GetAsync("api/calibration/primer/status")))["payload"]!;

        Assert.True((bool)payload["isFillingCalibrating"]);
        Assert.True((bool)payload["isPlateDetected"]);
        Assert.Equal(1.5, (double)payload["fillingResult"]);
        Assert.Equal((int)ServiceResponseCode.RollCalibrationCommandNotFound, (int)payload["rollStatus"]);
    }

    [Theory]
    [InlineData("roll")]
    [InlineData("filling")]
    public async Task SaveRecordsTheSavedFileInTheAuditTrail(string calibration)
    {
        foreach (var answers in new[] { _roll.Recorder.Answers, _filling.Recorder.Answers })
        {
            answers["GetPrimerModuleName"] = "PrimerRoller";
            answers["SaveCalibration.fileName"] = $"{calibration}.xml";
            answers["SaveCalibration.content"] = "<SequenceFile/>";
        }
        using var host = Host();

        var response = await MaintenanceHost.Json(await host.Client(NorvoLioPermission.Flash_Common_AdminFunctions).PostAsync($"api/calibration/primer/save/{calibration}", null));

        Assert.True((bool)response["payload"]);
        Assert.Equal(new object[] { "PrimerRoller", $"{calibration}.xml", "<SequenceFile/>" }, Assert.Single(_audit.Recorder.Calls).Args);
    }

    [Fact]
    public async Task SaveOfAnotherCalibrationIsRefused()
    {
        using var host = Host();

        var response = await MaintenanceHost.Json(await host.Client(NorvoLioPermission.Flash_Common_AdminFunctions).PostAsync("api/calibration/primer/save/plunger", null));

        Assert.Equal((int)ServiceResponseCode.PrimerRollerIncorrectCalibrationType, (int)response["code"]);
        Assert.DoesNotContain(_roll.Recorder.Calls.Concat(_filling.Recorder.Calls), c => c.Method == "SaveCalibration");
    }

    [Fact]
    public async Task TokenWithoutThePermissionIsForbidden()
    {
        using var host = Host();

        var response = await host.Client(NorvoLioPermission.ManagementWorklistWrite).PostAsync("api/calibration/primer/save/roll", null);

        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        Assert.Empty(_roll.Recorder.Calls);
    }
}
