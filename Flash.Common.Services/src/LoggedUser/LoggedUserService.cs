using System.Security.Claims;
using Flash.Common.Services.LoggedUser.Abstractions;

namespace Flash.Common.Services.LoggedUser;

internal sealed class LoggedUserService : ILoggedUserService
{
    private readonly object _sync = new();

    public bool IsLoggedToCsw { get; private set; }

    public string UserName { get; private set; }

    public string UserId { get; private set; }

    public void SetUser(ClaimsIdentity identity)
    {
        if (identity is not { IsAuthenticated: true })
            return;

        lock (_sync)
        {
            UserName = identity.FindFirst("name")?.Value ?? identity.Name ?? UserName;
            UserId = identity.FindFirst("sub")?.Value ?? identity.FindFirst(ClaimTypes.NameIdentifier)?.Value ?? UserId;
        }
    }

    public void SetUserAsLoggedIn()
    {
        lock (_sync)
        {
            IsLoggedToCsw = true;
        }
    }

    public void SetUserAsLoggedOut()
    {
        lock (_sync)
        {
            IsLoggedToCsw = false;
            UserName = null;
            UserId = null;
        }
    }
}
