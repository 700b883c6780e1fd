/*
 * Serves paired GET and POST endpoints that read and write five groups of settings: the master
 * URL, users cache, users lockout, UDP discovery and password expiration. Each action passes
 * straight through to a service. Reads wrap the service result in Ok. Writes forward the bound
 * request body together with User.GetCurrentUserId(), so the service learns who made the change.
 * The master URL pair goes to IMasterService and the other four pairs go to ISettingsService, and
 * the two injected services are the controller's only state.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Ralsatra.CommonInterfaces.NorvoLio.App.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.App.Filters;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    /// <summary>
    /// These class-level attributes apply to all ten actions below. ASP.NET Core's RequireHttps
    /// stops plain HTTP requests from reaching them, and every endpoint is checked with the same
    /// PermissionValidationFilter arguments.
    /// </summary>
    [RequireHttps]
    [ExcludeFromCodeCoverage]
    [PermissionValidationFilter("SETTINGS_MANAGE", "identity_setup")]
    public class SettingsController : AuthorizeController 
    {
        /// <summary>
        /// Backs the users cache, users lockout, UDP discovery and password expiration pairs.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Backs only the master URL pair.
        /// </summary>
        private readonly IMasterService _masterService;

        public SettingsController(ISettingsService settingsService, IMasterService masterService)
        {
            _settingsService = settingsService;
            _masterService = masterService;
        }

        /// <summary>
        /// Method that get the master url setting
        /// </summary>
        [HttpGet("master-url")]
        [ProducesResponseType(typeof(MasterUrlSetting), 200)]
        [ProducesResponseType(401)]
        public ActionResult<MasterUrlSetting> GetMasterUrl()
        {
            // Get is synchronous, so this is the only read that does not await. Its value is
            // returned as is in an Ok result.
            var masterUrlSetting = _masterService.Get();
            return Ok(masterUrlSetting);
        }

        /// <summary>
        /// Method that set the master url setting
        /// </summary>
        [HttpPost("master-url")]
        [ProducesResponseType(typeof(SetMasterUrlResponse), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> SetMasterUrl(MasterUrlSetting masterUrlSetting)
        {
            // The caller's id is passed so the service can attribute the change. Unlike the other
            // setters, this one sends the service's result back in a 200 body.
            var result = await _masterService.Set(masterUrlSetting, User.GetCurrentUserId());
            return Ok(result);
        }

        /// <summary>
        /// Method that get the users cache settings
        /// </summary>
        [HttpGet("users-cache")]
        [ProducesResponseType(typeof(UsersCacheSettings), 200)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> GetUsersCacheSettings()
        {
            // The service result is returned unchanged, with no shaping or null check in the
            // controller.
            var result = await _settingsService.GetUsersCacheSettings();
            return Ok(result);
        }

        /// <summary>
        /// Method that set the users cache settings
        /// </summary>
        [HttpPost("users-cache")]
        [ProducesResponseType(204)]
        [ProducesResponseType(401)]
        public async Task SetUsersCacheSettings(UsersCacheSettings usersCacheSettings)
        {
            // No result object is returned, so the response has no body. The controller has no
            // branch for a failed save, so any error has to come from the service throwing.
            await _settingsService.SetUsersCacheSettings(usersCacheSettings, User.GetCurrentUserId());
        }

        /// <summary>
        /// Method that get the users lockout settings
        /// </summary>
        [HttpGet("users-lockout")]
        [ProducesResponseType(typeof(UsersLockoutSettings), 200)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> GetLockoutSettings()
        {
            // The action name differs from the service method name, but clients reach it through
            // the users-lockout route.
            var result = await _settingsService.GetUsersLockoutSettings();
            return Ok(result);
        }

        /// <summary>
        /// Method that set the users lockout settings
        /// </summary>
        [HttpPost("users-lockout")]
        [ProducesResponseType(204)]
        [ProducesResponseType(401)]
        public async Task SetUsersLockoutSettings(UsersLockoutSettings usersLockoutSettings)
        {
            // Same pattern as the other setters: the body plus the caller's id, with no response
            // body.
            await _settingsService.SetUsersLockoutSettings(usersLockoutSettings, User.GetCurrentUserId());
        }

        /// <summary>
        /// Method that get the udp discovery settings
        /// </summary>
        [HttpGet("udp-discovery")]
        [ProducesResponseType(typeof(UdpDiscoverySettings), 200)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> GetUdpDiscoverySettings()
        {
            // Read-only pass-through. Only the POST on the same route changes these settings.
            var result = await _settingsService.GetUdpDiscoverySettings();
            return Ok(result);
        }

        /// <summary>
        /// Method that set the udp discovery settings
        /// </summary>
        [HttpPost("udp-discovery")]
        [ProducesResponseType(204)]
        [ProducesResponseType(401)]
        public async Task SetUdpDiscoverySettings(UdpDiscoverySettings udpDiscoverySettings)
        {
            // The caller's id goes along with the body so the service receives who changed the
            // discovery settings.
            await _settingsService.SetUdpDiscoverySettings(udpDiscoverySettings, User.GetCurrentUserId());
        }

        /// <summary>
        /// Method that get the password expiration settings
        /// </summary>
        [HttpGet("password-expiration")]
        [ProducesResponseType(typeof(PasswordExpirationSettings), 200)]
        [ProducesResponseType(401)]
        public async Task<IActionResult> GetPasswordExpirationSettings()
        {
            // Read-only pass-through for the password expiration settings.
            var result = await _settingsService.GetPasswordExpirationSettings();
            return Ok(result);
        }

        /// <summary>
        /// Method that set the password expiration settings
        /// </summary>
        [HttpPost("password-expiration")]
        [ProducesResponseType(204)]
        [ProducesResponseType(401)]
        public async Task SetPasswordExpirationSettings(PasswordExpirationSettings settings)
        {
            // The final setter, with the same pattern: the bound settings plus the caller's id,
            // and no body in the response.
            await _settingsService.SetPasswordExpirationSettings(settings, User.GetCurrentUserId());
        }
    }
}
