/*
 * Returns log entries from the log service, either all of them or filtered by optional query
 * parameters. Each route has a "local" twin that makes the identical service call with the
 * identical arguments, so both members of a pair return the same data. Every action requires
 * HTTPS, login, and the LOGS_READ role or the support_package scope, set once on the class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Logs.Interface;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using Ralsatra.CommonInterfaces.NorvoLio.App.Filters;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    [RequireHttps]
    [ExcludeFromCodeCoverage]
    [PermissionValidationFilter(role: "LOGS_READ", scope: "support_package")]
    public class LogsController : AuthorizeController
    {
        private readonly ILogService _service;

        public LogsController(ILogService service)
        {
            _service = service;
        }

        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [HttpGet]
        public async Task<IList<LogReadModel>> GetAll()
        {
            return await _service.GetAll();
        }

        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [HttpGet("local")]
        public async Task<IList<LogReadModel>> GetAllLocal()
        {
            // Same service call as GetAll. Only the URL differs.
            return await _service.GetAll();
        }

        /// <summary>
        /// Every filter is optional and bound from the query string. Unset values arrive as null
        /// and are passed through unchanged, so what a null filter means is left to the service.
        /// severities is one string that the service interprets.
        /// </summary>
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [HttpGet("filter")]
        public async Task<IList<LogReadModel>> GetFiltered(string severities = null, DateTime? olderThan = default(DateTime?), DateTime? youngerThan = default(DateTime?), string message = null, string clientId = null, string deviceType = null, string serialNumber = null, string correlationId = null)
        {
            return await _service.GetFiltered(severities, olderThan, youngerThan, message, clientId, deviceType, serialNumber, correlationId);
        }

        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        [HttpGet("local/filter")]
        public async Task<IList<LogReadModel>> GetFilteredLocal(string severities = null, DateTime? olderThan = default(DateTime?), DateTime? youngerThan = default(DateTime?), string message = null, string clientId = null, string deviceType = null, string serialNumber = null, string correlationId = null)
        {
            // Identical to GetFiltered, argument for argument.
            return await _service.GetFiltered(severities, olderThan, youngerThan, message, clientId, deviceType, serialNumber, correlationId);
        }
    }
}
