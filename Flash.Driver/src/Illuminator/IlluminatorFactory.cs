/*
 * Creates the light-source driver named by the setting's type; the instrument link, logger and
 * statistics service are fixed at construction, while each Create call supplies the setting and a
 * delayer.
 */
using Talbetra.Flash.Driver.Illuminator;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Talbetra.Flash.Common.Logger;
using Flash.Utils.Time;

namespace Flash.Driver.Illuminator;

public class IlluminatorFactory
{
    private readonly ITeldedexDependenciesProvider _dependenciesProvider;
    private readonly ICSWLogger _logger;
    private readonly IModulesStatistics _modulesStatistics;

    public IlluminatorFactory(ITeldedexDependenciesProvider dependenciesProvider, ICSWLogger logger, IModulesStatistics modulesStatistics)
    {
        _dependenciesProvider = dependenciesProvider;
        _logger = logger;
        _modulesStatistics = modulesStatistics;
    }

    public IIlluminator Create(IlluminatorSetting setting, IDelayer delayer)
    {
        IIlluminator device;
        switch (setting.Type)
        {
            case IlluminatorTypes.Teldedex:
                // Only this hi-power driver receives the statistics service and the delayer; the
                // service must implement IImagerStatisticsService or the cast throws
                // InvalidCastException.
                device = new TeldedexHiPowerLED(_dependenciesProvider.InstrumentFunction, (IImagerStatisticsService)_modulesStatistics, setting, _logger, delayer);
                break;

            case IlluminatorTypes.HmiLED:
                // The setting must be an HmiLEDSetting here, otherwise the cast throws.
                device = new TeldedexHmiLED(_dependenciesProvider.InstrumentFunction, (HmiLEDSetting)setting, _logger);
                break;

            case IlluminatorTypes.HmiLedSimulator:
                device = new HmiLEDSimulator(setting, _logger);
                break;

            case IlluminatorTypes.HiPowerSimulator:
                device = new HiPowerLedSimulator(setting, _logger);
                break;

            default:
                // An unrecognised type fails at once rather than returning null.
                throw new ArgumentOutOfRangeException();
        }

        return device;
    }
}
