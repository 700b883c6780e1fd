/*
 * Reads and writes service settings: password expiry, log rollover and the user cache lifetime in
 * days; writes return whether they succeeded.
 */
using System.Threading.Tasks;
using Flash.NorvoLio.Client.Dtos;

namespace Flash.NorvoLio.Client.Services.Interfaces;

public interface INorvoLioConfigurationService
{
    Task<PasswordExpirationSetting> GetPasswordExpirationSettingsAsync();
    Task<LogRolloverPolicy> GetRolloverPoliciesAsync();
    Task<bool> SetRolloverPolicyAsync(LogRolloverPolicy logRolloverPolicy);
    Task<bool> TurnOnPasswordExpirationIfNeededAsync();
    Task<bool> SetUsersCacheAsync(int numberOfDays);
}
