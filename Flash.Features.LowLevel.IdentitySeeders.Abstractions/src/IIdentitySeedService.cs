using System.Threading.Tasks;

namespace Flash.Features.LowLevel.IdentitySeeders.Abstractions;

public interface IIdentitySeedService
{
    /// <summary>Makes sure the identity server (NorvoLio) knows the control software's roles.</summary>
    Task SeedIdentityAsync();
}
