/*
 * Turns a camera settings record into a working camera. The Simulation type gets the simulator,
 * and the SpinCamera type gets a SpinCamera that also receives the injected logger. Any other type
 * value throws ArgumentOutOfRangeException.
 */
using System;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Core.Simulator;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Core.SpinCamera;
using Talbetra.Flash.Common.Logger;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Core
{
    public class CameraFactory : ICameraFactory
    {
        /// <summary>
        /// Passed only to SpinCamera instances; the simulator is built without it.
        /// </summary>
        private readonly ICSWLogger _logger;

        public CameraFactory(ICSWLogger logger)
        {
            _logger = logger;
        }

        public ICamera Create(CameraSettings setting)
        {
            return setting.Type switch
            {
                CameraTypes.Simulation => new CameraSimulator(setting),
                CameraTypes.SpinCamera => new SpinCamera.SpinCamera(setting, _logger),
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
