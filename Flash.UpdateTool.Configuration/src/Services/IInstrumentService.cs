namespace Flash.UpdateTool.Configuration.Services;

using Common.Configuration.InstrumentSettings;

public interface IInstrumentService
{
    string GetInstrumentSerialNumber();

    string GetInstrumentType();

    string GetInstrumentVersion();

    void SetAndBackupInstrumentSettings(string path, InstrumentSettingsJson instrumentSettings);

    void SetInstrumentSettings(string path, InstrumentSettingsJson instrumentSettings);
}
