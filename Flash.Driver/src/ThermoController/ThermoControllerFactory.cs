/*
 * Builds the thermo controller that matches a setting's Type. The Teldedex kind gets the
 * instrument function, read from the dependencies provider at creation time; the simulator kind
 * gets only the setting and logger.
 */
using System;
using Talbetra.Flash.Common.Logger;

using Talbetra.Flash.Driver.ThermoController;
using Talbetra.Flash.Driver.Utility;

namespace Flash.Driver.ThermoController
{
    public class ThermoControllerFactory
    {
        #region Fields

        private readonly ITeldedexDependenciesProvider _dependenciesProvider;
        private readonly ICSWLogger _logger;

        #endregion

        #region Constructors

        public ThermoControllerFactory(ITeldedexDependenciesProvider dependenciesProvider,  ICSWLogger logger)
        {
            _dependenciesProvider = dependenciesProvider;
            _logger = logger;
        }

        #endregion

        #region Methods

        public IThermoController Create(ThermoControllerSetting setting)
        {
            switch (setting.Type)
            {
                case ThermoControllerType.Teldedex:
                    return new TeldedexThermoController(_dependenciesProvider.InstrumentFunction, setting, _logger);
                case ThermoControllerType.Simulator:
                    return new ThermoControllerSimulator(setting, _logger);
                default:
                    // Any other Type value, including one added to the enum without a case here,
                    // throws without naming the parameter or the value.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion
    }
}
