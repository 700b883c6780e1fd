/*
 * Exposes one endpoint that asks the backup service to create a database backup and returns the
 * reported location in a DatabaseBackupResponse. Callers must be authenticated through the
 * inherited Authorize rule. The permission filter also requires the SETTINGS_MANAGE role or the
 * support_package scope.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ralsatra.CommonInterfaces.NorvoLio.App.Filters;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    [ExcludeFromCodeCoverage]
    public class AdministrationController : AuthorizeController
    {
        private readonly IBackupService _backupService;
        
        public AdministrationController(IBackupService backupService)
        {
            _backupService = backupService;
        }

        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(403)]
        [PermissionValidationFilter(role: "SETTINGS_MANAGE", scope: "support_package")]
        [HttpPost("backup")]
        public async Task<DatabaseBackupResponse> CreateDatabaseBackup()
        {
            // The service decides where the backup is written, and the controller passes the
            // location through unchanged.
            var location = await _backupService.Create();

            return new DatabaseBackupResponse { Location = location };
        }
    }
}
