/*
 * Serves the HTTP endpoints for calibrating the hand gripper's activated position, and requires
 * the worklist write permission for every call. The GET endpoint reads the current gripper move
 * setting from the cache, grip moves the gripper to a trial position through the calibration
 * service, and save persists a chosen position. Only a successful save writes an audit entry,
 * which records the hand module name, the user and the file name that the service returns.
 */
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.NorvoLio.Client.Attributes;
using Flash.NorvoLio.Client.Permissions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.TwoStateActuator;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Registrations.Controllers
{
    [ApiController]
    [Route("api/calibration/hand-gripper")]
    [NorvoLioAuthorization(NorvoLioPermission.ManagementWorklistWrite)]
    public class HandGripperCalibrationController : ControllerBase
    {
        private readonly IHandGripperCalibrationService _handGripperCalibrationService;
        private readonly IAuditTrailService _auditTrailService;
        private readonly ICacheService _cacheService;
        private readonly ICSWLogger _logger;

        public HandGripperCalibrationController(IHandGripperCalibrationService handGripperCalibrationService,
                                                IAuditTrailService auditTrailService,
                                                ICacheService cacheService,
                                                ICSWLogger logger)
        {
            _handGripperCalibrationService = handGripperCalibrationService;
            _auditTrailService = auditTrailService;
            _cacheService = cacheService;
            _logger = logger;
        }

        [HttpGet("activated-position-params")]
        public ServiceResponse<ValidatedMoveSetting> GetActivatedPositionParameters()
        {
            // The value comes from the cached hand module settings for the gripper axis, not from
            // the hardware, and the response is always Success whatever the cache holds.
            var activatedPositionParams = _cacheService.GetHandModuleSettings().GripperSetting.AxisSetting[ArmAxes.Gripper].ValidatedMoveSetting;

            return new ServiceResponse<ValidatedMoveSetting>(ServiceResponseCode.Success, activatedPositionParams);
        }

        [HttpPost("grip")]
        public async Task<ServiceResponse> GripAsync([FromBody] double activatedPosition)
        {
            // The service's result code passes through unchanged, so a failed grip reaches the
            // client as that code rather than as an exception.
            var result = await _handGripperCalibrationService.GripAsync(activatedPosition);

            return new ServiceResponse(result);
        }

        [HttpPost("save")]
        public ServiceResponse SaveCalibration([FromBody] double activatedPosition)
        {
            // The user and fileName out values are read only on the success path below, where they
            // become the audit entry's details.
            var result = _handGripperCalibrationService.SaveActivatedPosition(activatedPosition, out var user, out var fileName);

            // Auditing is tied to a successful save, so a rejected position leaves no audit trail
            // entry.
            if (result == ServiceResponseCode.Success)
            {
                var arm = _handGripperCalibrationService.GetHandModuleName();
                _auditTrailService.AuditCalibration(arm, user, fileName);
            }

            return new ServiceResponse(result);
        }
    }
}
