using System;
using System.Linq;
using System.Threading.Tasks;
using Flash.Configuration;
using Flash.Features.LowLevel.IdentitySeeders.Abstractions;
using Flash.NorvoLio.Client.Dtos;
using Flash.NorvoLio.Client.Dtos.Roles;
using Flash.NorvoLio.Client.Permissions;
using Flash.NorvoLio.Client.Services.Interfaces;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.IdentitySeeders;

/// <summary>
/// Adds the control software's permissions (<see cref="NorvoLioPermission"/>) as roles of its client in NorvoLio,
/// with an instrument token of the identity set-up scope. Roles NorvoLio already has are reported and left as they are.
/// </summary>
internal sealed class IdentitySeedService : IIdentitySeedService
{
    private const string ROLES_PATH = "/api/v1/Roles/multiple";

    private readonly INorvoLioHttpClient _httpClient;
    private readonly ITokenStore _tokenStore;
    private readonly ICSWLogger _logger;

    public IdentitySeedService(INorvoLioHttpClient httpClient, ITokenStore tokenStore, ICSWLogger logger)
    {
        _httpClient = httpClient;
        _tokenStore = tokenStore;
        _logger = logger;
    }

    public async Task SeedIdentityAsync()
    {
        try
        {
            var token = await _tokenStore.GetAccessTokenAsync(Constants.NorvoLio.Scopes.IDENTITY);
            var roles = Enum.GetNames<NorvoLioPermission>()
                .Select(name => new Role { Name = name, DisplayName = name, Description = name, IsRequired = true, RequireAssignedUser = false })
                .ToArray();

            var response = await _httpClient.SendPostAsync<Role[], RolesMigrationResult>(ROLES_PATH, roles, token);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError($"Seeding identity roles failed: {response.StatusCode} {response.Error?.Message}");
                return;
            }

            foreach (var result in response.Data?.Results ?? Array.Empty<RoleMigrationStatusResult>())
            {
                _logger.LogInfo($"Identity role {result.RoleName}: {result.MigrationStatus}");
            }
        }
        catch (Exception ex)
        {
            _logger.LogException("Seeding identity roles failed.", ex);
        }
    }
}
