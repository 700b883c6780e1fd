/*
 * Chooses the configuration-memory implementation from the setting's type, building the
 * instrument-backed reader for real hardware or a simulator fed from the setting.
 */
using Talbetra.Flash.Driver.Memory;
using Talbetra.Flash.Common.Logger;

namespace Flash.Driver.Memory;

public sealed class EepromMemoryFactory
{
    public static IEepromMemory Create(EEPROMSetting setting, ITeldedexDependenciesProvider dependenciesProvider, ICSWLogger logger)
    {
        IEepromMemory device;
        switch (setting.Type)
        {
            case IndexedMemoryTypes.Teldedex:
                device = new TeldedexEEPROM(dependenciesProvider.InstrumentFunction, setting, logger);
                break;

            case IndexedMemoryTypes.Simulator:
                // The setting must be an EEPROMSimulatorSetting here, or the cast throws
                // InvalidCastException.
                device = new EepromSimulator((Flash.Configuration.Memory.EEPROMSimulatorSetting)setting);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        return device;
    }
}
