/*
 * Groups system settings; it holds just the automatic log-off settings.
 */
namespace Flash.DataModel.Service;

public class SystemSettingsInfo
{
    public AutoLogOffSettingsInfo AutoLogOffSettings { get; set; }
}
