/*
 * Contract for seeding clients, API scopes and roles in one asynchronous call, controlled by the
 * seedTestUsers and executeVacuum flags.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IdentityServer4.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Seeders
{
    public interface IDatabaseSeeder
    {
        Task Seed(ICollection<Client> clients, ICollection<ApiScope> scopes, ICollection<SeedableRole> roles, bool seedTestUsers, bool executeVacuum);
    }
}
