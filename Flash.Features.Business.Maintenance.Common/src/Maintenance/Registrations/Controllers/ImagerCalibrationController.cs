/*
 * Exposes imager calibration over HTTP to admin users. Each endpoint hands its route or body
 * values to the imager calibration service, while the arm-position endpoints read the hand
 * module's current coordinates straight from hardware info. A calibration session moves a plate to
 * the imager and drives the hand to absolute positions or to well corners. It also sets camera
 * exposure and gain, starts a live preview, saves the collected positions and returns the plate.
 * Saving is the only step that also writes to the audit trail, and only when the service reports
 * success.
 */
using Flash.Common.ControllerBase;
using Flash.Common.Coordinate;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Common.Maintenance.Registrations.Models;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.NorvoLio.Client.Attributes;
using Flash.NorvoLio.Client.Permissions;
using Talbetra.Flash.Common.Logger;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Registrations.Controllers
{
    [ApiController]
    [Route("api/calibration/imager")]
    [NorvoLioAuthorization(new NorvoLioPermission[]
    {
        NorvoLioPermission.Flash_Common_AdminFunctions
    })]
    public class ImagerCalibrationController : Flash.Common.ControllerBase.ControllerBase
    {
        // Receives an audit record only after calibration positions are saved successfully.
        private readonly IAuditTrailService _auditTrailService;
        private readonly IHardwareInfo _hardwareInfo;
        private readonly IImagerCalibrationService _imagerCalibration;

        public ImagerCalibrationController(IImagerCalibrationService imagerCalibration, IHardwareInfo hardwareInfo, IAuditTrailService auditTrailService, ICSWLogger logger) : base(logger)
        {
            _imagerCalibration = imagerCalibration;
            _hardwareInfo = hardwareInfo;
            _auditTrailService = auditTrailService;
        }

        [ProducesResponseType(typeof(ServiceResponse<Position3D>), 200)]
        [HttpGet("arm/position")]
        public ServiceResponse<Position3D> GetArmPosition()
        {
            // The position is indexed per axis; the X, Y and Z readings are copied into a new
            // Position3D in that order.
            var armPosition = _hardwareInfo.HandModule.Position;
            return new ServiceResponse<Position3D>(ServiceResponseCode.Success, new Position3D(armPosition[Axis.X], armPosition[Axis.Y], armPosition[Axis.Z]));
        }

        [ProducesResponseType(typeof(ServiceResponse<string[]>), 200)]
        [HttpGet("plate/well-names/{barcode}")]
        public ServiceResponse<string[]> GetCalibrationWellName(string barcode)
            => Execute(() => _imagerCalibration.GetCalibrationWellName(barcode));

        [ProducesResponseType(typeof(ServiceResponse<Position3D>), 200)]
        [HttpPost("arm/move")]
        public ServiceResponse MoveAbsoluteArmXYZ(FloatPosition position)
        {
            // The response Code from this wrapped service call decides whether the hardware is
            // read afterwards.
            var result = Execute(() => _imagerCalibration.MoveHand(position.X, position.Y, position.Z));

            // On any non-success code the wrapped response is returned as is, with no position
            // payload, so a client must check Code before reading a Position3D.
            if (result.Code != ServiceResponseCode.Success)
            {
                return result;
            }

            // Read after the move so the response reports where the hand is now, not the requested
            // coordinates.
            var armPosition = _hardwareInfo.HandModule.Position;
            return new ServiceResponse<Position3D>(ServiceResponseCode.Success, new Position3D(armPosition[Axis.X], armPosition[Axis.Y], armPosition[Axis.Z]));
        }

        // The :int constraint means a non-integer segment does not match this route, and the C#
        // cast accepts any int, so 7 reaches the service as (WellCorner)7 whether or not
        // WellCorner defines that value.
        [ProducesResponseType(typeof(ServiceResponse<Position3D>), 200)]
        [HttpPost("proceed/{cornerIndex:int}")]
        public ServiceResponse<Position3D> MoveArmToCalibrationPoint(int cornerIndex)
            => Execute(() => _imagerCalibration.MoveHand((WellCorner)cornerIndex));

        [ProducesResponseType(typeof(ServiceResponse<bool>), 200)]
        [HttpPost("pick/{barcode}")]
        public ServiceResponse<bool> PickupPlateToImager(string barcode)
            => Execute(() => _imagerCalibration.MovePlateToImager(barcode));

        [ProducesResponseType(typeof(ServiceResponse<bool>), 200)]
        [HttpPost("return/{barcode}")]
        public ServiceResponse<bool> ReturnPlateFromImager(string barcode)
            => Execute(() => _imagerCalibration.ReturnPlateFromImager(barcode));

        [ProducesResponseType(typeof(ServiceResponse<bool>), 200)]
        [HttpPost("save")]
        public ServiceResponse<bool> SaveCalibrationPointPosition(Position3D[] positions) => Execute(() =>
        {
            // Must run before auditing, because the payload's FileName and Content describe the
            // tuning data just written and are what the audit trail records.
            var serviceResponse = _imagerCalibration.UpdateHandTuningValue(positions);
            if (serviceResponse.Code == ServiceResponseCode.Success)
            {
                // The module name is fetched only on success, so a failed save makes no further
                // service calls.
                var moduleName = _imagerCalibration.GetImagerModuleName();
                _auditTrailService.AuditCalibration(moduleName, serviceResponse.Payload.FileName,
                    serviceResponse.Payload.Content);
            }

            // Only the code leaves the lambda; the saved file name and content are not sent to the
            // client.
            return serviceResponse.Code;
        });

        [ProducesResponseType(typeof(ServiceResponse<bool>), 200)]
        [HttpPost("setting/exposure/{exposure:float}")]
        public ServiceResponse<bool> SetCameraExposure(float exposure)
            => Execute(() => _imagerCalibration.SetExposure(exposure));

        [ProducesResponseType(typeof(ServiceResponse<bool>), 200)]
        [HttpPost("setting/gain/{gain:float}")]
        public ServiceResponse<bool> SetCameraGain(float gain)
            => Execute(() => _imagerCalibration.SetGain(gain));

        // The port is passed unchanged to the service that starts the live stream.
        [ProducesResponseType(typeof(ServiceResponse<bool>), 200)]
        [HttpPost("preview/start/{port:int}")]
        public ServiceResponse<bool> StartCameraCalibrationPreview(int port)
            => Execute(() => _imagerCalibration.StartLiveStreaming(port));
    }
}
