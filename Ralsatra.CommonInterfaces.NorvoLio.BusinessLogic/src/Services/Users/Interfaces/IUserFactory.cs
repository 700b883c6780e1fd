/*
 * Declares synchronous building of a user with roles from a token response.
 */
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces
{
    public interface IUserFactory
    {
        UserWithRoles CreateUserFromToken(TokenResponse tokenResponse);
    }
}
