/*
 * Automatic log-off settings; every value is nullable, so each may be absent.
 */
namespace Flash.DataModel.Service;

public class AutoLogOffSettingsInfo
{
    public bool? Enabled { get; set; }
    public int? Hours { get; set; }
    public int? Minutes { get; set; }
}
