using Flash.NorvoLio.Client.Dtos;
using Flash.NorvoLio.Client.Services;
using Xunit;

namespace Flash.UIService.Tests.Connectors;

/// <summary>
/// The backend's NorvoLio client (041) against the running NorvoLio server.
/// </summary>
[Collection(SuiteCollection.Name)]
public class NorvoLioClientTests
{
    private const string ADMIN_ID = "c552dd42-709c-4aef-a932-35e24b1cc418";
    private readonly NorvoLioServerFixture _server;

    public NorvoLioClientTests(SuiteFixture fixture) => _server = fixture.NorvoLio;

    [Fact]
    public async Task InstrumentTokenIsGrantedToTheConfiguredClient()
    {
        var token = await _server.TokenClient().GetInstrumentAccessToken("identity_setup");

        Assert.False(string.IsNullOrEmpty(token.AccessToken));
        Assert.Contains("identity_setup", token.Scope);
    }

    [Fact]
    public async Task WrongPasswordIsAnInvalidGrantWithTheServersCode()
    {
        var result = await _server.TokenClient().GetUserAccessToken("TestUser", "wrong", "profile roles offline_access");

        Assert.Equal(ResultType.InvalidGrant, result.ResultType);
        Assert.Equal("E01", result.Error.ErrorDescription);
    }

    [Fact]
    public async Task UserWithoutTheLoginRoleIsRefused()
    {
        var result = await _server.TokenClient().GetUserAccessToken("TestUser", "TestUser", "profile roles offline_access");

        Assert.Equal(ResultType.InsufficientPermission, result.ResultType);
        Assert.Null(result.Data);
    }

    [Fact]
    public async Task UserIsReadWithTheIdentityToken()
    {
        var user = await new UserService(_server.NorvoLioHttp(), _server.TokenStore(), _server.Json, _server.Logger).GetUserAsync(ADMIN_ID);

        Assert.Equal("TestUserAdmin", user.UserName);
    }

    [Fact]
    public async Task HealthIsReported()
    {
        var health = await new NorvoLioHealthService(_server.Logger, _server.NorvoLioHttp(), _server.Json).GetAsync();

        Assert.NotNull(health);
        Assert.False(string.IsNullOrEmpty(health.Status));
    }
}
