/*
 * Reads and writes application settings stored as key/value string rows through the repository,
 * converting them to typed DTOs. Every public setter funnels into SaveSetting, which looks up the
 * row by key and then updates it or adds a new one, recording the acting user id. The lockout and
 * UDP discovery setters also apply the new values to the running process after saving.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common;

public class SettingsService : ISettingsService
{
    #region Fields

    private readonly ILogger<SettingsService> _logger;
    private readonly IRepository _repository;
    private readonly IUdpDiscoveryService _udpDiscoveryService;
    /// <summary>
    /// Taken from IOptions.Value once in the constructor; changing its properties later alters the
    /// options object that Identity reads its lockout rules from.
    /// </summary>
    private readonly IdentityOptions _identityOptions;

    #endregion

    #region Constructor

    public SettingsService(ILogger<SettingsService> logger, IRepository repository, IUdpDiscoveryService udpDiscoveryService, IOptions<IdentityOptions> identityOptions)
    {
        _logger = logger;
        _repository = repository;
        _udpDiscoveryService = udpDiscoveryService;
        _identityOptions = identityOptions.Value;
    }

    #endregion

    #region Methods

    public async Task<UsersCacheSettings> GetUsersCacheSettings()
    {
        var setting = await GetSetting("user-cache-days-to-live");
        return new UsersCacheSettings { DaysToLive = setting.ToIntValue() };
    }

    /// <summary>
    /// DaysToLive is stored as its decimal string, so 30 becomes "30".
    /// </summary>
    public async Task SetUsersCacheSettings(UsersCacheSettings usersCacheSettings, string userId)
    {
        await SaveSetting("user-cache-days-to-live", usersCacheSettings.DaysToLive.ToString(), userId);
    }

    public async Task<UsersLockoutSettings> GetUsersLockoutSettings()
    {
        // Both keys come back in one query, and First throws if either row is absent.
        var settings = await GetSettings(skipLogs: false, "user-locked-out-interval", "user-incorrect-attempts-count");

        var lockoutIntervalSetting = settings.First(s => s.Key == "user-locked-out-interval");
        var attemptsCountSetting = settings.First(s => s.Key == "user-incorrect-attempts-count");

        return new UsersLockoutSettings { AttemptsCount = attemptsCountSetting.ToIntValue(), Interval = lockoutIntervalSetting.ToIntValue() };
    }

    public async Task SetUsersLockoutSettings(UsersLockoutSettings lockoutSettings, string userId)
    {
        await SaveSetting("user-locked-out-interval", lockoutSettings.Interval.ToString(), userId);
        await SaveSetting("user-incorrect-attempts-count", lockoutSettings.AttemptsCount.ToString(), userId);

        // Interval is stored and applied as minutes, so 15 gives a 15-minute lockout. These
        // in-memory changes happen only after both rows are saved.
        _identityOptions.Lockout.DefaultLockoutTimeSpan = TimeSpan.FromMinutes(lockoutSettings.Interval);
        _identityOptions.Lockout.MaxFailedAccessAttempts = lockoutSettings.AttemptsCount;
    }

    public async Task<UdpDiscoverySettings> GetUdpDiscoverySettings()
    {
        var setting = await GetSetting("enable-udp-discovery");
        return new UdpDiscoverySettings { IsEnabled = setting.ToBoolValue() };
    }

    public async Task SetUdpDiscoverySettings(UdpDiscoverySettings udpDiscoverySettings, string userId)
    {
        // The flag is saved before the service is started or stopped, so a failing Start or Stop
        // still leaves the new value stored.
        await SaveSetting("enable-udp-discovery", udpDiscoverySettings.IsEnabled.ToString(), userId);
        if (udpDiscoverySettings.IsEnabled)
        {
            await _udpDiscoveryService.Start();
        }
        else
        {
            await _udpDiscoveryService.Stop();
        }
    }

    public async Task<PasswordExpirationSettings> GetPasswordExpirationSettings()
    {
        var passwordExpiration = await GetSetting("password-expiration");
        var enablePasswordExpiration = await GetSetting("enable-password-expiration");

        return new PasswordExpirationSettings { DaysToExpire = passwordExpiration.ToIntValue(), IsEnable = enablePasswordExpiration.ToBoolValue() };
    }

    public async Task SetPasswordExpirationSettings(PasswordExpirationSettings settings, string userId)
    {
        await SaveSetting("password-expiration", settings.DaysToExpire.ToString(), userId);
        // Booleans are stored through ToString, so the row holds "True" or "False".
        await SaveSetting("enable-password-expiration", settings.IsEnable.ToString(), userId);
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Upserts by key: one read, then Update or Add, both given the acting user id.
    /// </summary>
    private async Task SaveSetting(string key, string value, string userId)
    {
        _logger.LogInformation($"Save setting '{key}':'{value}'.");

        var setting = await GetSetting(key);

        if (setting != null)
        {
            // Only Value is replaced, and the loaded entity keeps its identity for Update.
            setting.Value = value;
            await _repository.Update(setting, userId);
        }
        else
        {
            var newSetting = new Setting
            {
                Key = key,
                Value = value,
            };

            await _repository.Add(newSetting, userId);
        }
    }

    private async Task<Setting> GetSetting(string key)
    {
        _logger.LogInformation($"Get setting with key '{key}'.");

        // Expects at most one row per key; the result, null included, goes back to the caller
        // unchanged.
        return await _repository.GetEntity<Setting>(s => key == s.Key);
    }

    /// <summary>
    /// skipLogs sits before the params array, so callers name it and then list the keys. An empty
    /// key list matches no rows.
    /// </summary>
    private async Task<IList<Setting>> GetSettings(bool skipLogs = false, params string[] keys)
    {
        if (!skipLogs)
        {
            _logger.LogInformation($"Get settings with keys '{string.Join(", ", keys)}'.");
        }

        return await _repository.GetEntities<Setting>(s => keys.Contains(s.Key));
    }

    #endregion
}
