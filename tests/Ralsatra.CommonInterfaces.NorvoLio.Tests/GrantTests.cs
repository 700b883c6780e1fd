using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ralsatra.CommonInterfaces.NorvoLio.Tests
{
    [Collection(ServerCollection.Name)]
    public class GrantTests
    {
        private readonly NorvoLioFactory _factory;

        public GrantTests(NorvoLioFactory factory) => _factory = factory;

        [Fact]
        public async Task Discovery_ServesTokenEndpointAndKeys()
        {
            var client = _factory.CreateClient();
            var discovery = JObject.Parse(await client.GetStringAsync(".well-known/openid-configuration"));
            var keys = JObject.Parse(await client.GetStringAsync(".well-known/openid-configuration/jwks"));

            Assert.Equal("https://localhost/connect/token", (string)discovery["token_endpoint"]);
            Assert.Contains("identity_setup", discovery["scopes_supported"]!.ToObject<string[]>());
            Assert.Equal("RSA", (string)keys["keys"]![0]!["kty"]);
        }

        [Fact]
        public async Task PasswordGrant_GivesTokenWithTheClientsRoles()
        {
            var token = await _factory.UserToken("TestUserAdmin", "TestUser");

            Assert.NotNull((string)token["refresh_token"]);
            var claims = JObject.Parse(System.Text.Encoding.UTF8.GetString(
                Microsoft.IdentityModel.Tokens.Base64UrlEncoder.DecodeBytes(((string)token["access_token"]).Split('.')[1])));
            Assert.Contains("GLOBAL_USERS_READ", claims["role"]!.ToObject<string[]>());
            Assert.Equal("TestUserAdmin", (string)claims["user_name"]);
        }

        [Fact]
        public async Task PasswordGrant_WrongPassword_IsE01()
        {
            var token = await _factory.UserToken("TestUserAdmin", "wrong");

            Assert.Equal("invalid_grant", (string)token["error"]);
            Assert.Equal("E01", (string)token["error_description"]);
        }

        [Fact]
        public async Task RefreshGrant_GivesNewAccessToken()
        {
            var first = await _factory.UserToken("TestUserAdmin", "TestUser");

            var refreshed = await _factory.Token(
                $"grant_type=refresh_token&client_id={NorvoLioFactory.AppClient}&client_secret={BusinessLogic.Helpers.ClientSecretHelper.GetUniqueSecret()}&refresh_token={first["refresh_token"]}");

            Assert.NotNull((string)refreshed["access_token"]);
        }

        [Fact]
        public async Task ClientCredentialsGrant_ConfiguredClientIsAcceptedWithItsSecretAsConfigured()
        {
            // The product client's secret is configured in plain text; the store keeps its hash.
            var token = await _factory.Token(
                "grant_type=client_credentials&client_id=D6BEB12F-4B4F-452E-9FF9-D5D4F35CB69D&client_secret=CLIENT_SECRET_PLACEHOLDER&scope=application");

            Assert.NotNull((string)token["access_token"]);
        }

        [Fact]
        public async Task ClientCredentialsGrant_GivesTokenForTheScopes()
        {
            var token = await _factory.ClientToken("identity_setup");

            Assert.Equal("identity_setup", (string)token["scope"]);
        }
    }
}
