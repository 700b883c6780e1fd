/*
 * Lists identity clients, fetches one, adds new ones and adds secrets, passing each request
 * straight to the clients service. Every action needs HTTPS and an authenticated user. Reads need
 * the CLIENTS_READ role and changes need the CLIENTS_MANAGE role, or in either case the
 * identity_setup scope. OnlineModeFilter also blocks all of them while a configured master is
 * unhealthy.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Clients.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using Ralsatra.CommonInterfaces.NorvoLio.App.Filters;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.Controllers
{
    [ExcludeFromCodeCoverage]
    [RequireHttps]
    [OnlineModeFilter]
    public class ClientsController : AuthorizeController
    {
        private readonly IClientsService _clientsService;

        public ClientsController(IClientsService clientsService)
        {
            _clientsService = clientsService;
        }

        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        [PermissionValidationFilter(role: "CLIENTS_READ", scope: "identity_setup")]
        [HttpGet]
        public async Task<IList<ClientViewModel>> GetClients()
        {
            return await _clientsService.GetAll();
        }

        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(401)]
        [PermissionValidationFilter(role: "CLIENTS_READ", scope: "identity_setup")]
        [HttpGet("{clientId}")]
        public async Task<ClientViewModel> GetClient(string clientId)
        {
            // Returns whatever the service yields, and the controller itself never produces the
            // documented 404.
            return await _clientsService.GetById(clientId);
        }

        [ProducesResponseType(201)]
        [ProducesResponseType(401)]
        [PermissionValidationFilter(role: "CLIENTS_MANAGE", scope: "identity_setup")]
        [HttpPost]
        public async Task<ActionResult<AddClientResult>> AddNewClient(AddableClient clientViewModel)
        {
            var result = await _clientsService.AddClient(clientViewModel);
            // Builds the GetClient URL for the new client id, which becomes the Location header of
            // the 201 response. Url.Action returns null if no route matches.
            var actionLink = Url.Action(nameof(GetClient), new { clientId = result.ClientId });

            return Created(actionLink, result);
        }

        [ProducesResponseType(204)]
        [ProducesResponseType(404)]
        [ProducesResponseType(401)]
        [PermissionValidationFilter(role: "CLIENTS_MANAGE", scope: "identity_setup")]
        [HttpPost("add-secret")]
        public async Task<IActionResult> AddClientSecret(UpdateableClient clientViewModel)
        {
            // On success the response is 204 with no body, so nothing the service generates is
            // returned to the caller here.
            await _clientsService.AddClientSecret(clientViewModel);

            return NoContent();
        }
    }
}
