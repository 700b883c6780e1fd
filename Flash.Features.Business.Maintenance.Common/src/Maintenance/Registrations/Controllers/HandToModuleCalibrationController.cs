/*
 * Drives hand-to-module calibration over HTTP: it runs calibration sequences against drawers, the
 * primer and the thermocycler, cancels them, and later persists the results they produced. Saving
 * hand results writes each returned sequence to its own config file under its cache key and audits
 * every write. The transport lock position is read from, and written into, the module sequence
 * cached under the transport lock key, then saved to file. The teaching sensor offset is saved
 * first and its Z value is then pushed into the hand teaching settings. Most actions run through
 * the base class Execute helper, which turns the delegate's result code into the response.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Flash.Common.ServiceResponse;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Common.ControllerBase;
using Flash.Configuration.Sequence;
using Flash.Features.Business.Maintenance.Calibration.Core.Hand;
using Flash.NorvoLio.Client.Attributes;
using Flash.NorvoLio.Client.Permissions;
using Talbetra.Flash.Common.Logger;
using Microsoft.AspNetCore.Mvc;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.MechanicalTeaching;
using Flash.Common.Coordinate;
using Microsoft.AspNetCore.Http;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.Features.Business.Maintenance.Common.Maintenance.Registrations.Models;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Registrations.Controllers
{
    /// <summary>
    /// The base class is fully qualified because Microsoft.AspNetCore.Mvc also defines a
    /// ControllerBase, and both namespaces are imported.
    /// </summary>
    [ApiController]
    [Route("api/calibration/hand")]
    [NorvoLioAuthorization(NorvoLioPermission.ManagementWorklistWrite)]
    public class HandToModuleCalibrationController : Flash.Common.ControllerBase.ControllerBase
    {
        private readonly HandTeachingOffsetService _handTeachingOffsetService;
        private readonly IAuditTrailService _auditTrailService;
        private readonly IHandToModuleCalibrationService _gripperCalibration;
        private readonly IHandTeachingSettingsService _handTeachingSettingsService;
        private readonly IHardwareInfo _hardwareInfo;
        private readonly ICacheService _cacheService;
        private readonly IConfigFileSaver _configFileSaver;
        private readonly ITransportLockCalibrationService _transportLockCalibration;
        private readonly IHandGripperCalibrationService _handGripperCalibrationService;

        public HandToModuleCalibrationController(
            ICacheService cacheService,
            IHandToModuleCalibrationService gripperCalibration,
            ITransportLockCalibrationService transportLockCalibration,
            IHardwareInfo hardwareInfo,
            HandTeachingOffsetService handTeachingOffsetService,
            IHandTeachingSettingsService handTeachingSettingsService,
            IAuditTrailService auditTrailService,
            ICSWLogger logger,
            IHandGripperCalibrationService handGripperCalibrationService,
            IConfigFileSaver configFileSaver) : base(logger)
        {
            _cacheService = cacheService;
            _gripperCalibration = gripperCalibration;
            _transportLockCalibration = transportLockCalibration;
            _hardwareInfo = hardwareInfo;
            _handTeachingOffsetService = handTeachingOffsetService;
            _handTeachingSettingsService = handTeachingSettingsService;
            _auditTrailService = auditTrailService;
            _configFileSaver = configFileSaver;
            _handGripperCalibrationService = handGripperCalibrationService;
        }

        [ProducesResponseType(typeof(ServiceResponse<bool>), StatusCodes.Status200OK)]
        [HttpPost("sequence/drawer/{moduleName}/{slot:range(0, 3)}")]
        public ServiceResponse<bool> CalibrateHandToDrawer(string moduleName, int slot)
        {            
            return Execute(() => _gripperCalibration.CalibrateHandToDrawer(moduleName, slot));
        }

        [ProducesResponseType(typeof(ServiceResponse<bool>), StatusCodes.Status200OK)]
        [HttpPost("sequence/primer/{moduleName}")]
        public ServiceResponse<bool> CalibrateHandToPrimer(string moduleName)
        {
            return Execute(() => _gripperCalibration.CalibrateHandToPrimer());
        }

        [ProducesResponseType(typeof(ServiceResponse<bool>), StatusCodes.Status200OK)]
        [HttpPost("sequence/cycler/{moduleName}")]
        public ServiceResponse<bool> CalibrateHandToThermocycler(string moduleName)
        {
            return Execute(() => _gripperCalibration.CalibrateHandToCycler(moduleName));
        }

        [ProducesResponseType(typeof(ServiceResponse<bool>), StatusCodes.Status200OK)]
        [HttpPost("abort")]
        public ServiceResponse<bool> CancelHandCalibration()
        {
            // Cancel has no result of its own, so Success is reported whenever the cancel call
            // returns without throwing.
            return Execute(() =>
            {
                _gripperCalibration.CancelHandToModuleCalibration();
                return ServiceResponseCode.Success;
            });
        }

        [ProducesResponseType(typeof(ServiceResponse<HandTeachingOffset>), StatusCodes.Status200OK)]
        [HttpGet("teaching-sensor-offset")]
        public ServiceResponse<HandTeachingOffset> GetTeachingSensorOffset()
        {
            // The offset settings are returned with Success and no status check on the service.
            var settings = _handTeachingOffsetService.GetSettings();

            return new ServiceResponse<HandTeachingOffset>(ServiceResponseCode.Success, settings);
        }

        [ProducesResponseType(typeof(ServiceResponse<ServiceResponse<Position3D>>), StatusCodes.Status200OK)]
        [HttpGet("transport-lock")]
        public ServiceResponse<ServiceResponse<Position3D>> GetTransportLockCalibration()
        {
            // The nested response lets the inner code separate "no position found" from a failure
            // of the Execute call itself.
            return Execute(() =>
            {
                var sequence = _cacheService.GetSequenceCacheItem<ModuleSequence>(SequenceCacheKey.InstrumentSequenceTransportLock);
                var position = _transportLockCalibration.GetTransportLockCalibrationPosition(sequence);

                // A null position from the sequence becomes ActionCannotBeCompleted in the inner
                // response instead of an error in the outer one.
                return position == null ? new ServiceResponse<Position3D>(ServiceResponseCode.ActionCannotBeCompleted, (Position3D)null):
                                          new ServiceResponse<Position3D>(ServiceResponseCode.Success, position);
            });
        }

        [ProducesResponseType(typeof(ServiceResponse<Position3D>), StatusCodes.Status200OK)]
        [HttpPost("home")]
        public ServiceResponse HomeArm([FromBody] bool doUngrip)
        {
            // doUngrip is passed through to the preparation step. Only after that step succeeds is
            // the hand position read back from the hardware, so the X, Y and Z returned are the
            // ones after preparation.
            var result = Execute(() => _handGripperCalibrationService.PrepareHandToCalibration(doUngrip));
            if (result.Code == ServiceResponseCode.Success)
            {
                var positions = _hardwareInfo.HandModule.Position;
                // The method is declared to return ServiceResponse, but the success path returns a
                // ServiceResponse<Position3D> carrying the coordinates, while failures return
                // Execute's response unchanged.
                return new ServiceResponse<Position3D>(ServiceResponseCode.Success,
                                                       new Position3D(positions[Axis.X], positions[Axis.Y], positions[Axis.Z]));
            }

            return result;
        }

        [ProducesResponseType(typeof(ServiceResponse<bool>), StatusCodes.Status200OK)]
        [HttpPost("save")]
        public ServiceResponse<bool> SaveHandCalibration()
        {
            return Execute(() =>
            {
                // Results are whatever the last calibration sequences produced. Null means there
                // is nothing to save and yields Internal_Service_Error_933 without touching any
                // file.
                var newCalibrationResults = _gripperCalibration.GetHandToModuleCalibrationResult();
                if (newCalibrationResults == null)
                {
                    return ServiceResponseCode.Internal_Service_Error_933;
                }

                // Each (cacheKey, sequence) pair is saved and audited one at a time, so pairs
                // written before a failing Save stay written.
                foreach (var (cacheKey, sequence) in newCalibrationResults)
                {
                    var calibrationState = _configFileSaver.Save(sequence, cacheKey);
                    
                    var arm = _handGripperCalibrationService.GetHandModuleName();
                    // The audit entry uses the file name and content that the config saver reports
                    // for this sequence.
                    _auditTrailService.AuditCalibration(arm, calibrationState.fileName, calibrationState.content);
                }

                return ServiceResponseCode.Success;
            });
        }

        [ProducesResponseType(typeof(ServiceResponse<bool>), StatusCodes.Status200OK)]
        [HttpPost("transport-lock/save")]
        public ServiceResponse<bool> SaveTransportLockCalibration(FloatPosition position)
        {
            // Each axis is rounded to three decimals before it is stored, for example X = 12.34567
            // becomes 12.346.
            var x = Math.Round(position.X, 3);
            var y = Math.Round(position.Y, 3);
            var z = Math.Round(position.Z, 3);
            var teachingResults = new Coordinates(Axis.X, x, Axis.Y, y, Axis.Z, z);
            return Execute(() =>
            {
                var sequence = _cacheService.GetSequenceCacheItem<ModuleSequence>(SequenceCacheKey.InstrumentSequenceTransportLock);
                // The same cached sequence object passed here is the one written to file below. A
                // null result stops the save and returns Internal_Service_Error_933.
                var result = _transportLockCalibration.SetTransportLockCalibrationPosition(sequence, teachingResults);
                if (result == null)
                {
                    return ServiceResponseCode.Internal_Service_Error_933;
                }

                // The saver's returned state is not used here, so no audit entry is made for the
                // transport lock, unlike the hand calibration save.
                _configFileSaver.Save(sequence, SequenceCacheKey.InstrumentSequenceTransportLock);

                return ServiceResponseCode.Success;
            });
        }

        [ProducesResponseType(typeof(ServiceResponse<bool>), StatusCodes.Status200OK)]
        [HttpPost("teaching-sensor-offset/save")]
        public ServiceResponse<bool> SetTeachingSensorOffset(HandTeachingOffset settings)
        {
            // Save new teaching offset calibration values.
            _handTeachingOffsetService.SetSettings(settings);
            // The offset is set before it is saved, so the saved settings hold the values from
            // this request.
            _handTeachingOffsetService.SaveSettings();

            // Apply new teaching offset along the Z axis to those calibrations needing it.
            PropagateNewSearchStartPositionOffsetZ(settings);

            // This endpoint does not go through Execute and always answers Success once both steps
            // return.
            return new ServiceResponse<bool>(ServiceResponseCode.Success, true);
        }

        /// <summary>
        /// Runs after the offset itself has been saved, so the offset file is already written even
        /// if applying or saving the dependent teaching settings fails.
        /// </summary>
        private void PropagateNewSearchStartPositionOffsetZ(HandTeachingOffset settings)
        {
            _handTeachingSettingsService.ApplyNewSearchStartPositionOffsetZ(settings);
            _handTeachingSettingsService.SaveAllSettings();
        }
    }
}
