/*
 * Exposes imager servicing operations to admin users, each a thin HTTP wrapper. Plate moves, hand
 * moves to a well and single captures go to the service operator, while plate row/column
 * definitions and saving a capture to disk go to the servicing service. The current exposure and
 * gain are read directly from the imager module. Capture and save take the same
 * ImagerSingleCaptureData body, so a client can capture with chosen arguments and then persist
 * that same request.
 */
using Flash.Common.ControllerBase;
using Flash.Common.Coordinate;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Microplate;
using Flash.DataModel.Service;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Servicing.Abstractions;
using Flash.Features.Business.Maintenance.Servicing.Core;
using Flash.NorvoLio.Client.Attributes;
using Flash.NorvoLio.Client.Permissions;
using Talbetra.Flash.Common.Logger;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Registrations.Controllers
{
    [ApiController]
    [Route("api/servicing/imager")]
    [NorvoLioAuthorization(new NorvoLioPermission[]
    {
        NorvoLioPermission.Flash_Common_AdminFunctions
    })]
    public class ImagerServicingController : Flash.Common.ControllerBase.ControllerBase
    {
        private readonly IHardwareInfo _hardwareInfo;
        private readonly IImagerCalibrationService _imagerCalibration;
        private readonly IServiceOperator _serviceOperator;
        private readonly ServicingService _servicingService;

        public ImagerServicingController(IImagerCalibrationService imagerCalibration, ServicingService servicingService, IHardwareInfo hardwareInfo, ICSWLogger logger, IServiceOperator serviceOperator) : base(logger)
        {
            _imagerCalibration = imagerCalibration;
            _servicingService = servicingService;
            _hardwareInfo = hardwareInfo;
            _serviceOperator = serviceOperator;
        }

        // The capture arguments come from the request body and are passed unchanged to the
        // operator.
        [ProducesResponseType(typeof(ServiceResponse<bool>), 200)]
        [HttpPost("captureWithArgs")]
        public ServiceResponse<bool> CaptureWithArgs([FromBody] ImagerSingleCaptureData imagerSingleCaptureData) => Execute(() => _serviceOperator.SingleCapture(imagerSingleCaptureData));

        [ProducesResponseType(typeof(ServiceResponse<double>), 200)]
        [HttpGet("camera/exposure")]
        public ServiceResponse<double> GetImagerExposureValue()
        {
            // The hardware value is converted to float and then widened to double for the
            // response, so it carries only float precision; for example, 0.1 comes back as about
            // 0.100000001.
            var exposureValue = (float)_hardwareInfo.ImagerModule.GetCaptureExposure();
            return new ServiceResponse<double>(ServiceResponseCode.Success, exposureValue);
        }

        [ProducesResponseType(typeof(ServiceResponse<double>), 200)]
        [HttpGet("camera/gain")]
        public ServiceResponse<double> GetImagerGainValue()
        {
            // Uses the same float-then-double conversion as exposure, and the code is set to
            // Success directly rather than coming from Execute.
            var gainValue = (float)_hardwareInfo.ImagerModule.GetCaptureGain();
            return new ServiceResponse<double>(ServiceResponseCode.Success, gainValue);
        }

        [ProducesResponseType(typeof(ServiceResponse<PlateRowColDefinitionData>), 200)]
        [HttpGet("plate-definition/{barcode}")]
        public ServiceResponse<PlateRowColDefinitionData> GetPlateRowColDefinition(string barcode) => Execute(() => _servicingService.GetPlateRowColDefinition(barcode));

        // The microplate position is bound from the request, and the operator's Position3D result
        // is returned through Execute.
        [ProducesResponseType(typeof(ServiceResponse<Position3D>), 200)]
        [HttpPost("move-arm")]
        public ServiceResponse<Position3D> MoveHandToWellPosition(MicroplatePos microplatePos) => Execute(() => _serviceOperator.MoveHand(microplatePos));
        
        // Uses the servicing service, not the operator, to write the capture described by the body
        // to disk.
        [HttpPost("save")]
        public ServiceResponse<bool> SingleCaptureCopyToDisk([FromBody] ImagerSingleCaptureData imagerSingleCaptureData) => Execute(() => _servicingService.CopySingleCaptureToDisk(imagerSingleCaptureData));

        // Plate moves in this controller go through the service operator, whereas the calibration
        // controller uses the calibration service for the same pick and return routes.
        [HttpPost("pick/{barcode}")]
        public ServiceResponse<bool> PickupPlateToImager(string barcode) => Execute(() => _serviceOperator.MovePlateToImager(barcode));

        [HttpPost("return/{barcode}")]
        public ServiceResponse<bool> ReturnPlateFromImager(string barcode) => Execute(() => _serviceOperator.ReturnPlateFromImager(barcode));
    }
}
