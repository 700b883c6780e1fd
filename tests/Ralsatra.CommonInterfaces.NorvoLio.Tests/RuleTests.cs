using System.Net;
using System.Threading.Tasks;
using Xunit;
using static Ralsatra.CommonInterfaces.NorvoLio.Tests.Http;

namespace Ralsatra.CommonInterfaces.NorvoLio.Tests
{
    [Collection(ServerCollection.Name)]
    public class RuleTests
    {
        private readonly NorvoLioFactory _factory;

        public RuleTests(NorvoLioFactory factory) => _factory = factory;

        [Fact]
        public async Task Lockout_AfterTheSetNumberOfFailures_RightPasswordIsRefusedWithLockedUntil()
        {
            var admin = await _factory.AdminClient();
            await admin.PostAsync("api/v1/users", Json("{\"userName\":\"carl\",\"firstName\":\"C\",\"lastName\":\"C\",\"password\":\"Secret#123\"}"));

            for (var i = 0; i < 5; i++)
            {
                await _factory.UserToken("carl", "wrong");
            }

            var token = await _factory.UserToken("carl", "Secret#123");

            Assert.Equal("E04", (string)token["error_description"]);
            Assert.NotNull((string)token["lockedUntil"]);
        }

        [Fact]
        public async Task PasswordExpiry_ExpiredPasswordIsE03_UnlessTheRolePreventsIt()
        {
            var client = await _factory.Client(await _factory.ClientToken("identity_setup"));
            await client.PostAsync("api/v1/settings/password-expiration", Json("{\"daysToExpire\":0,\"isEnable\":true}"));
            try
            {
                var expired = await _factory.UserToken("TestUser", "TestUser");
                var admin = await _factory.UserToken("TestUserAdmin", "TestUser");

                Assert.Equal("E03", (string)expired["error_description"]);
                Assert.NotNull((string)admin["access_token"]);
            }
            finally
            {
                await client.PostAsync("api/v1/settings/password-expiration", Json("{\"daysToExpire\":90,\"isEnable\":false}"));
            }
        }

        [Fact]
        public async Task PermissionFilter_UserWithoutTheRoleIsRefused()
        {
            var user = await _factory.Client(await _factory.UserToken("TestUser", "TestUser"));

            var users = await user.GetAsync("api/v1/users");

            Assert.Equal(HttpStatusCode.Unauthorized, users.StatusCode);
        }

        [Fact]
        public async Task PermissionFilter_ClientNeedsTheScope()
        {
            var withScope = await _factory.Client(await _factory.ClientToken("identity_setup"));
            var withoutScope = await _factory.Client(await _factory.ClientToken("support_package"));

            Assert.Equal(HttpStatusCode.OK, (await withScope.GetAsync("api/v1/users")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await withoutScope.GetAsync("api/v1/users")).StatusCode);
        }
    }
}
