/*
 * Handles a forwarded user migration POST. It reads the user from the JSON body, takes the client
 * identifier from the bearer token's client_id claim, and adds the user through the migration
 * service. It then replaces the response with the serialized result and status 200. Requests with
 * any other method leave the response as it was.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.Common.Models.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy
{
    public class ForwardedUsersMigrationResponseProcessor :
        IForwardedUsersMigrationResponseProcessor
    {
        private readonly IUserMigrationService _userMigrationService;

        public ForwardedUsersMigrationResponseProcessor(IUserMigrationService userMigrationService)
        {
            _userMigrationService = userMigrationService;
        }

        public async Task Process(HttpResponseMessage response, HttpRequestMessage request)
        {
            if (request.Method == HttpMethod.Post)
            {
                var content = request.Content != null ? await request.Content.ReadAsStringAsync() : string.Empty;
                var user = JsonSerializer.Deserialize<MigrationUser>(content, JsonSerializerDefaultOptions.Get());

                string? clientId = null;
                // ReadJwtToken only decodes the token so its claims can be read. A header value
                // that is not a well-formed JWT throws here.
                if (request.Headers.Authorization?.Parameter != null)
                {
                    var token = new JwtSecurityTokenHandler().ReadJwtToken(request.Headers.Authorization.Parameter);
                    // Only the first claim of type client_id is used if the token carries several.
                    var clientIdClaim = token.Claims.FirstOrDefault(c => c.Type == "client_id");
                    if (clientIdClaim != null)
                    {
                        clientId = clientIdClaim.Value;
                    }
                }

                // Both a missing Authorization header and a token without a client_id claim end
                // here with a validation error, before the migration service is called.
                if (clientId == null)
                {
                    throw new ValidationException("client_id claim is missing in the request's token");
                }

                // The migration service receives the client identifier, the deserialized user and
                // a fixed true flag. Its result object is what the caller gets back as JSON.
                var migrationResult = await _userMigrationService.AddUser(clientId, user!, true);

                var result = JsonSerializer.Serialize(migrationResult, JsonSerializerDefaultOptions.Get());

                response.StatusCode = HttpStatusCode.OK;
                response.Content = new StringContent(result, Encoding.UTF8, "application/json");
            }
        }
    }
}
