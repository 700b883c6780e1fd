using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xunit;
using static Ralsatra.CommonInterfaces.NorvoLio.Tests.Http;

namespace Ralsatra.CommonInterfaces.NorvoLio.Tests
{
    /// <summary>
    /// One call through each controller, as the admin user (or the test client) would make it.
    /// </summary>
    [Collection(ServerCollection.Name)]
    public class ControllerTests
    {
        private readonly NorvoLioFactory _factory;

        public ControllerTests(NorvoLioFactory factory) => _factory = factory;

        [Fact]
        public async Task Users_CreateThenGetByNameAndExists()
        {
            var admin = await _factory.AdminClient();

            var created = await admin.PostAsync("api/v1/users",
                Json("{\"userName\":\"anna\",\"firstName\":\"Anna\",\"lastName\":\"A\",\"password\":\"Secret#123\",\"roles\":[\"GLOBAL_USERS_READ\"]}"));
            var byName = await (await admin.GetAsync("api/v1/users/by-name/anna")).Read();
            var exists = await (await admin.GetAsync("api/users/exists/anna")).Read();

            Assert.Equal(HttpStatusCode.Created, created.StatusCode);
            Assert.Equal("GLOBAL_USERS_READ", (string)byName["roles"]![0]!["name"]);
            Assert.True((bool)exists["userNameExists"]);
        }

        [Fact]
        public async Task Users_DeleteWhileOthersHoldTheRequiredRole_IsAllowed()
        {
            var admin = await _factory.AdminClient();
            var group = await (await admin.PostAsync("api/v1/role-group", Json("{\"name\":\"Deleters\",\"description\":\"d\"}"))).Read();
            await admin.PostAsync($"api/v1/role-group/{group["id"]}/assign/role/GLOBAL_USERS_DELETE", null);
            var dora = await (await admin.PostAsync("api/v1/users",
                Json("{\"userName\":\"dora\",\"firstName\":\"D\",\"lastName\":\"D\",\"password\":\"Secret#123\",\"roles\":[\"GLOBAL_USERS_DELETE\"]}"))).Read();

            var deleted = await admin.DeleteAsync($"api/v1/users/{dora["id"]}");

            Assert.True(deleted.IsSuccessStatusCode, deleted.StatusCode.ToString());
        }

        [Fact]
        public async Task UsersPasswordManagement_ChangeOwnPasswordThenLogInWithIt()
        {
            var admin = await _factory.AdminClient();
            await admin.PostAsync("api/v1/users", Json("{\"userName\":\"bert\",\"firstName\":\"B\",\"lastName\":\"B\",\"password\":\"Secret#123\"}"));

            var changed = await _factory.CreateClient().PostAsync("api/v1/users/change-password",
                Json("{\"username\":\"bert\",\"currentPassword\":\"Secret#123\",\"newPassword\":\"Other#456\"}"));
            var token = await _factory.UserToken("bert", "Other#456");

            Assert.Equal(HttpStatusCode.NoContent, changed.StatusCode);
            Assert.NotNull((string)token["access_token"]);
        }

        [Fact]
        public async Task Roles_AddMultipleLocal_ReportsAddedAndExisting()
        {
            var admin = await _factory.AdminClient();

            var result = await (await admin.PostAsync("api/v1/roles/multiple/local",
                Json("[{\"name\":\"CSW_X\",\"displayName\":\"X\",\"description\":\"x\"},{\"name\":\"GLOBAL_USERS_READ\",\"displayName\":\"R\",\"description\":\"r\"}]"))).Read();

            Assert.Equal("Success", (string)result["results"]![0]!["status"]);
            Assert.Equal("AlreadyExists", (string)result["results"]![1]!["status"]);
        }

        [Fact]
        public async Task RoleGroups_CreateAssignRoleAndReadBack()
        {
            var admin = await _factory.AdminClient();

            var group = await (await admin.PostAsync("api/v1/role-group", Json("{\"name\":\"Readers\",\"description\":\"r\"}"))).Read();
            var assigned = await admin.PostAsync($"api/v1/role-group/{group["id"]}/assign/role/GLOBAL_LOGS_READ", null);
            var read = await (await admin.GetAsync("api/v1/role-group/by-name/Readers")).Read();

            Assert.Equal(HttpStatusCode.NoContent, assigned.StatusCode);
            Assert.Equal("GLOBAL_LOGS_READ", (string)read["roles"]![0]!["name"]);
        }

        [Fact]
        public async Task Clients_CreatedClientGetsTokens()
        {
            var admin = await _factory.AdminClient();

            var created = await admin.PostAsync("api/v1/clients",
                Json("{\"clientId\":\"instrument-7\",\"clientName\":\"Instrument 7\",\"clientSecret\":\"S3cret\"}"));
            var token = await _factory.Token("grant_type=client_credentials&client_id=instrument-7&client_secret=S3cret&scope=application");

            Assert.Equal(HttpStatusCode.Created, created.StatusCode);
            Assert.NotNull((string)token["access_token"]);
        }

        [Fact]
        public async Task Logs_ListAnswersWithTheLogsTable()
        {
            var admin = await _factory.AdminClient();

            var logs = await admin.GetAsync("api/v1/logs/filter?severities=Information&message=%25seed%25");

            Assert.Equal(HttpStatusCode.OK, logs.StatusCode);
        }

        [Fact]
        public async Task LogRolloverPolicy_SavedPolicyIsReturned()
        {
            var admin = await _factory.AdminClient();

            await admin.PutAsync("api/v1/logs/configuration", Json("{\"rolloverPolicy\":\"Time\",\"daysToLive\":30}"));
            var policy = await (await admin.GetAsync("api/v1/logs/configuration")).Read();

            Assert.Equal(30, (int)policy["daysToLive"]);
        }

        [Fact]
        public async Task LogRolloverPolicy_MemoryPolicyWithoutAllocatedMemory_IsRefused()
        {
            var admin = await _factory.AdminClient();

            var saved = await admin.PutAsync("api/v1/logs/configuration", Json("{\"rolloverPolicy\":\"Memory\"}"));

            Assert.Equal(HttpStatusCode.BadRequest, saved.StatusCode);
        }

        [Fact]
        public async Task Settings_UsersCacheRoundTrip()
        {
            var client = await _factory.Client(await _factory.ClientToken("identity_setup"));

            await client.PostAsync("api/v1/settings/users-cache", Json("{\"daysToLive\":100}"));
            var settings = await (await client.GetAsync("api/v1/settings/users-cache")).Read();

            Assert.Equal(100, (int)settings["daysToLive"]);
        }

        [Fact]
        public async Task Certificate_CaIsPem()
        {
            var ca = await _factory.CreateClient().GetStringAsync("api/v1/certificate/ca");

            Assert.StartsWith("-----BEGIN CERTIFICATE-----", ca);
        }

        [Fact]
        public async Task Administration_BackupIsAZip()
        {
            var client = await _factory.Client(await _factory.ClientToken("support_package"));

            var backup = await (await client.PostAsync("api/v1/administration/backup", null)).Read();

            Assert.True(File.Exists((string)backup["location"]));
            File.Delete((string)backup["location"]);
        }

        [Fact]
        public async Task UsersMigration_LocalUserIsCreated()
        {
            var client = await _factory.Client(await _factory.ClientToken("identity_setup"));

            var result = await (await client.PutAsync("api/v1/users-migration/local/migrated",
                Json("{\"id\":\"0b6f1c52-2a4e-4d8b-9c3e-7f1a2b3c4d5e\",\"firstName\":\"M\",\"lastName\":\"G\",\"isActive\":true,\"isEditable\":true,\"passwordHash\":\"x\",\"roleNames\":[]}"))).Read();

            Assert.Equal("Success", (string)result["status"]);
        }

        [Fact]
        public async Task UsersMigration_IdTakenByOtherUser_KeepsTheRoles()
        {
            var client = await _factory.Client(await _factory.ClientToken("identity_setup"));
            await client.PutAsync("api/v1/users-migration/local/mig-a",
                Json("{\"id\":\"1a6f1c52-2a4e-4d8b-9c3e-7f1a2b3c4d5e\",\"firstName\":\"A\",\"lastName\":\"A\",\"isActive\":true,\"passwordHash\":\"x\",\"roleNames\":[\"GLOBAL_USERS_READ\"]}"));
            await client.PutAsync("api/v1/users-migration/local/mig-b",
                Json("{\"id\":\"2b6f1c52-2a4e-4d8b-9c3e-7f1a2b3c4d5e\",\"firstName\":\"B\",\"lastName\":\"B\",\"isActive\":true,\"passwordHash\":\"x\",\"roleNames\":[]}"));

            var clashResponse = await client.PutAsync("api/v1/users-migration/local/mig-a",
                Json("{\"id\":\"2b6f1c52-2a4e-4d8b-9c3e-7f1a2b3c4d5e\",\"firstName\":\"A\",\"lastName\":\"A\",\"isActive\":true,\"passwordHash\":\"x\",\"roleNames\":[]}"));
            var clash = await clashResponse.Read();
            var user = await (await (await _factory.AdminClient()).GetAsync("api/v1/users/by-name/mig-a")).Read();

            Assert.Equal(HttpStatusCode.BadRequest, clashResponse.StatusCode);
            Assert.Equal("UseridAlreadyExists", (string)clash["status"]);
            Assert.Equal("GLOBAL_USERS_READ", (string)user["roles"]![0]!["name"]);
        }

        [Fact]
        public async Task Health_IsHealthy()
        {
            var health = await (await _factory.CreateClient().GetAsync("health/local")).Read();

            Assert.Equal("Healthy", (string)health["entries"]!["masterStatus"]!["status"]);
            Assert.Equal("Healthy", (string)health["entries"]!["ApplicationDbContext"]!["status"]);
        }
    }
}
