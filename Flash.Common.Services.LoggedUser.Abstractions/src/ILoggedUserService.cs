using System.Security.Claims;

namespace Flash.Common.Services.LoggedUser.Abstractions;

/// <summary>
/// The user logged in to the instrument software, taken from the request's token identity.
/// </summary>
public interface ILoggedUserService
{
    bool IsLoggedToCsw { get; }
    string UserName { get; }
    string UserId { get; }
    void SetUser(ClaimsIdentity claimsIdentity);
    void SetUserAsLoggedIn();
    void SetUserAsLoggedOut();
}
