using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.ErrorClearing.Core;
using log4net;
using Talbetra.Flash.Common.Logger;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

public class ErrorClearingTests
{
    private readonly ErrorClearingService _service = new(new CSWLogger(LogManager.GetLogger(typeof(ErrorClearingTests))));

    [Fact]
    public void FaultIsClearedAndTheModuleHomed()
    {
        var module = new Module();
        module.SetFault(ServiceResponseCode.HandModuleFaulted);

        Assert.True(_service.ClearErrorsAndHome(module));
        Assert.Equal((false, 1), (module.IsFaulted, module.Homings));
    }

    [Fact]
    public void HomingThatFaultsAgainFails()
    {
        var module = new Module { FaultOnHome = true };

        Assert.False(_service.ClearErrorsAndHome(module));
    }

    private sealed class Module : IModuleWithHome
    {
        public int Homings { get; private set; }
        public bool FaultOnHome { get; init; }
        public int ID => 0;
        public string Name => "Hand";
        public ModuleType ModuleType => ModuleType.Hand;
        public ServiceResponseCode ErrorCode { get; private set; }
        public bool IsFaulted { get; private set; }
        public bool Booked => false;
        public ICommand BookedBy { get; set; }
        public event EventHandler OnFaultCleared;
        public void SetFault(ServiceResponseCode errorCode) => (IsFaulted, ErrorCode) = (true, errorCode);
        public void ClearFault() => (IsFaulted, ErrorCode) = (false, ServiceResponseCode.Ok);
        public IReadOnlyList<ModuleDebugInfo> GetDebugInfos() => Array.Empty<ModuleDebugInfo>();

        public void Home()
        {
            Homings++;
            if (FaultOnHome)
            {
                SetFault(ServiceResponseCode.HandHomeError);
                throw new ServiceResponseException("home failed", ServiceResponseCode.HandHomeError);
            }
        }
    }
}
