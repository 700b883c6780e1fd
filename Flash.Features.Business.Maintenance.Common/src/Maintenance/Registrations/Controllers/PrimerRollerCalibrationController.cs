/*
 * Reports and saves primer roller calibration, which has two parts here, filling and roll, each
 * backed by its own service. The status endpoint merges both services' current states into one
 * PrimerRollerCalibrationState. The save endpoint picks a part by a route string and saves through
 * that part's service. On success it records the saved file in the audit trail under the module
 * name taken from the filling service.
 */
using Flash.Common.ControllerBase;
using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.NorvoLio.Client.Attributes;
using Flash.NorvoLio.Client.Permissions;
using Talbetra.Flash.Common.Logger;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Registrations.Controllers
{
    [ApiController]
    [Route("api/calibration/primer")]
    [NorvoLioAuthorization(new NorvoLioPermission[]
    {
        NorvoLioPermission.Flash_Common_AdminFunctions
    })]
    public class PrimerRollerCalibrationController : Flash.Common.ControllerBase.ControllerBase
    {
        // These are the route values SaveCalibration accepts; matching is exact and
        // case-sensitive, so "Roll" is rejected.
        private const string FILLING = "filling";
        private const string ROLL = "roll";

        private readonly IAuditTrailService _auditTrailService;
        private readonly IPrimerRollCalibrationService _primerRollCalibration;
        private readonly IPrimerFillingCalibrationService _primerFilingCalibration;

        public PrimerRollerCalibrationController(IPrimerRollCalibrationService primerRollCalibration, IAuditTrailService auditTrailService, ICSWLogger logger, IPrimerFillingCalibrationService primerFilingCalibration) : base(logger)
        {
            _primerRollCalibration = primerRollCalibration;
            _auditTrailService = auditTrailService;
            _primerFilingCalibration = primerFilingCalibration;
        }

        [ProducesResponseType(typeof(ServiceResponse<PrimerRollerCalibrationState>), 200)]
        [HttpGet("status")]
        public ServiceResponse<PrimerRollerCalibrationState> GetCalibrationState()
        {
            // Each service is queried once: plate detection and clamp state come only from the
            // filling state, while the calibrating flag, result and status are taken from both.
            var rollCalibrationState = _primerRollCalibration.GetCurrentCalibrationState();
            var fillingCalibrationState = _primerFilingCalibration.GetCurrentCalibrationState();
            return new ServiceResponse<PrimerRollerCalibrationState>(ServiceResponseCode.Success,
                new PrimerRollerCalibrationState(fillingCalibrationState.IsPlateDetected,
                    fillingCalibrationState.IsUnClamped,
                    fillingCalibrationState.IsCalibrating,
                    fillingCalibrationState.Result,
                    fillingCalibrationState.Status,
                    rollCalibrationState.IsCalibrating,
                    rollCalibrationState.Result,
                    rollCalibrationState.Status
                ));
        }

        [ProducesResponseType(typeof(ServiceResponse<bool>), 200)]
        [HttpPost("save/{calibration}")]
        public ServiceResponse SaveCalibration(string calibration)
        {
            // An unknown type is only logged here; the switch below still runs and returns the
            // PrimerRollerIncorrectCalibrationType response.
            if (calibration is not (FILLING or ROLL))
                Logger.LogError($"Incorrect calibration type {ServiceResponseCode.PrimerRollerIncorrectCalibrationType}");

            // Fetched before the switch, so it is obtained on every request, including rejected
            // ones, and is shared by both branches.
            var moduleName = _primerFilingCalibration.GetPrimerModuleName();
            return calibration switch
            {
                ROLL => Execute(() =>
                {
                    // Returns the code and passes back the written file's name and content through
                    // out parameters, which the audit call needs.
                    var response = _primerRollCalibration.SaveCalibration(out var fileName, out var content);
                    // Auditing happens only on Success; a failed save returns its code with no
                    // audit entry.
                    if (response == ServiceResponseCode.Success)
                    {
                        _auditTrailService.AuditCalibration(moduleName, fileName, content);
                    }

                    return response;
                }),
                FILLING => Execute(() =>
                {
                    var response = _primerFilingCalibration.SaveCalibration(out var fileName, out var content);
                    if (response == ServiceResponseCode.Success)
                    {
                        _auditTrailService.AuditCalibration(moduleName, fileName, content);
                    }

                    return response;
                }),
                _ => new ServiceResponse(ServiceResponseCode.PrimerRollerIncorrectCalibrationType)
            };
        }
    }
}
