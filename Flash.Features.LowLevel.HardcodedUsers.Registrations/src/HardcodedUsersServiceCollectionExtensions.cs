using Flash.Features.LowLevel.HardcodedUsers.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.LowLevel.HardcodedUsers.Registrations;

public static class HardcodedUsersServiceCollectionExtensions
{
    public static IServiceCollection AddHardcodedUsers(this IServiceCollection services)
    {
        services.AddSingleton<IHardcodedUsersProvider, HardcodedUsersProvider>();
        return services;
    }
}
