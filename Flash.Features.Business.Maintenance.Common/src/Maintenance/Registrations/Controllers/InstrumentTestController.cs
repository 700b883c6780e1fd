/*
 * Starts and records instrument self-tests over HTTP: a quick or extended test, a sensor check
 * over a given number of iterations, and saving a test's log result. Each call is passed to the
 * instrument test service through Execute. The class admits both the limited-admin and admin
 * permissions, while the sensor check carries its own attribute naming only the admin permission.
 */
using Flash.Common.ControllerBase;
using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.NorvoLio.Client.Attributes;
using Flash.NorvoLio.Client.Permissions;
using Talbetra.Flash.Common.Logger;
using Microsoft.AspNetCore.Mvc;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Registrations.Controllers
{
    [ApiController]
    [Route("api/self-test")]
    [NorvoLioAuthorization(new NorvoLioPermission[]
    {
        NorvoLioPermission.Flash_Common_LimitedAdminFunctions,
        NorvoLioPermission.Flash_Common_AdminFunctions
    })]
    public class InstrumentTestController : Flash.Common.ControllerBase.ControllerBase
    {
        private readonly IInstrumentTestService _instrumentTestService;

        public InstrumentTestController(IInstrumentTestService instrumentTestService, ICSWLogger logger) : base(logger)
        {
            _instrumentTestService = instrumentTestService;
        }

        // The posted result is forwarded as is to be stored.
        [HttpPost("save-result")]
        public ServiceResponse<bool> SaveLogResult(InstrumentTestLogResult testResult) =>
            Execute(() => _instrumentTestService.SaveSelfTestResult(testResult));

        [HttpPost("start/{isExtendedTest}")]
        public ServiceResponse<bool> StartTest(bool isExtendedTest = false)
        {
            // True selects the extended test; false runs the quick test.
            if(isExtendedTest)
            {
                return Execute(() => _instrumentTestService.StartInstrumentExtendedTest());
            }
            return Execute(() => _instrumentTestService.StartInstrumentQuickTest());
        }

        [HttpPost("check-sensors/{totalIterations}")]
        [NorvoLioAuthorization(new NorvoLioPermission[]
        {
            NorvoLioPermission.Flash_Common_AdminFunctions
        })]
        public ServiceResponse<bool> StartSensorCheck(int totalIterations)
            => Execute(() => _instrumentTestService.StartSensorCheck(totalIterations));
    }
}
