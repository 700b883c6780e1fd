/*
 * Handles IdentityServer4 client records through a generic repository. Reads map stored Client
 * entities to ClientViewModel, new clients are built by IClientFactory before being saved, and
 * extra secrets are attached to an existing client with their values stored as SHA-256 hashes.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Clients.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Clients
{
    public class ClientsService : IClientsService
    {
        private readonly ILogger<ClientsService> _logger;
        private readonly IClientFactory _clientFactory;
        private readonly IRepository _repository;

        public ClientsService(IRepository repository, ILogger<ClientsService> logger,
            IClientFactory clientFactory)
        {
            _repository = repository;
            _logger = logger;
            _clientFactory = clientFactory;
        }


        [ExcludeFromCodeCoverage]
        public async Task<IList<ClientViewModel>> GetAll()
        {
            _logger.LogInformation("Retrieving clients");
            // The generic arguments name the target view model first and the stored entity second.
            // The repository does the mapping between them.
            return await _repository.GetList<ClientViewModel, IdentityServer4.EntityFramework.Entities.Client>();
        }

        [ExcludeFromCodeCoverage]
        public async Task<ClientViewModel> GetById(string clientId)
        {
            _logger.LogInformation($"Retrieving client with id '{clientId}'");

            var result =
                await _repository.Get<ClientViewModel, IdentityServer4.EntityFramework.Entities.Client>(x =>
                    x.ClientId == clientId);
            if (result == null)
            {
                // Callers never get null here: a missing client becomes NotFoundException.
                throw new  NotFoundException($"Client with id '{clientId}' not found");
            }

            return result;
        }

        
        public async Task<AddClientResult> AddClient(AddableClient clientViewModel)
        {
            var client = _clientFactory.GenerateClient(clientViewModel);
            await _repository.Add(client);
            // The secret is echoed from the request model, not read from the generated client, so
            // the caller receives the value it submitted.
            return new AddClientResult()
            {
                ClientId = client.ClientId,
                ClientName = client.ClientName,
                ClientSecret = clientViewModel.ClientSecret
            };
        }

        [ExcludeFromCodeCoverage]
        public async Task AddClientSecret(UpdateableClient client)
        {
            _logger.LogInformation($"Creating client's secret for client with id '{client.ClientId}'");
            // ClientSecret links to its client by the entity key, not by the string ClientId, so
            // the string identifier is first resolved to that key.
            var clientId = await _repository.GetClientId(client.ClientId);
            var clientSecret = new IdentityServer4.EntityFramework.Entities.ClientSecret()
            {
                ClientId = clientId,
                Value = IdentityServer4.Models.HashExtensions.Sha256(client.ClientSecret)
            };
            await _repository.Add(clientSecret);
        }
    }
}
