using System.Security.Claims;

namespace Flash.Common.Services.LoggedUser.Abstractions;

/// <summary>
/// Who is logged in to the control software (one user at a time; a singleton).
/// </summary>
public interface ILoggedUserService
{
    bool IsLoggedToCsw { get; }

    string UserName { get; }

    string UserId { get; }

    /// <summary>Takes the user of an authenticated request.</summary>
    void SetUser(ClaimsIdentity identity);

    void SetUserAsLoggedIn();

    void SetUserAsLoggedOut();
}
