using Flash.Common.ServiceResponse;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Suite;
using Flash.Features.Business.InternalReporting.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Operator;

/// <summary>
/// 027's error notification as Program.cs registers it, over plates in the plate repository.
/// </summary>
[Collection("Config")]
public class ErrorNotificationTests
{
    [Fact]
    public void FailedRunStepIsReportedByItsCodeRangeWithThePlateName()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        using var provider = ProgramServices.Add(new ServiceCollection()).BuildServiceProvider();
        var plates = provider.GetRequiredService<IFlashPlateInfoRepository>();
        var failedSteps = new RunStepBase[]
        {
            new PrimeAndRollRunStep { ErrorStatus = ServiceResponseCode.HandGenericError },
            new ThermocycleRunStep { ErrorStatus = ServiceResponseCode.CyclerGenericError },
            new ImagingRunStep { ErrorStatus = ServiceResponseCode.GenericImageTransferError },
            new ImagingRunStep { ErrorStatus = ServiceResponseCode.ImageTransfer_ProcessFailed },
        };
        for (var slot = 0; slot < failedSteps.Length; slot++)
        {
            plates.UpdatePlateInfoByLocalization(0, slot, new FlashPlateInfo { Name = $"plate {slot}", DpcrRunSteps = new() { failedSteps[slot] } });
        }

        var reported = provider.GetRequiredService<IFlashErrorNotification>().GetErrorNotification()
            .OfType<ServiceResponse<List<string>>>().ToDictionary(r => r.Code, r => r.Payload);

        Assert.Equal(new[] { "plate 0" }, reported[ServiceResponseCode.PlateFailedToMove]);
        Assert.Equal(new[] { "plate 1" }, reported[ServiceResponseCode.PCRProcessingFailed]);
        Assert.Equal(new[] { "plate 2" }, reported[ServiceResponseCode.ImageCaptureFailed]);
        Assert.DoesNotContain(reported.Values, names => names.Contains("plate 3"));
    }

    [Fact]
    public void UnnamedPlateIsReportedByItsOwnDrawersSlot()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        using var provider = ProgramServices.Add(new ServiceCollection()).BuildServiceProvider();
        var plates = provider.GetRequiredService<IFlashPlateInfoRepository>();
        plates.UpdatePlateInfoByLocalization(0, 0, new FlashPlateInfo { DpcrRunSteps = new() });
        plates.UpdatePlateInfoByLocalization(1, 0, new FlashPlateInfo { DpcrRunSteps = new() { new ThermocycleRunStep { ErrorStatus = ServiceResponseCode.CyclerGenericError } } });

        var reported = provider.GetRequiredService<IFlashErrorNotification>().GetErrorNotification()
            .OfType<ServiceResponse<List<string>>>().ToDictionary(r => r.Code, r => r.Payload);

        Assert.Equal(new[] { ">> Drawer 2 slot 1 <<" }, reported[ServiceResponseCode.PCRProcessingFailed]);
    }
}
