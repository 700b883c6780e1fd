/*
 * Fetches a single user from the service by its identifier.
 */
using Flash.NorvoLio.Client.Models;
using System.Threading.Tasks;

namespace Flash.NorvoLio.Client.Services.Interfaces;

public interface IUserService
{
    Task<User> GetUserAsync(string userId);
}
