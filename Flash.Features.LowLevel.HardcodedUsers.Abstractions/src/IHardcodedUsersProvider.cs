using Flash.DataModel.Service;

namespace Flash.Features.LowLevel.HardcodedUsers.Abstractions;

/// <summary>
/// Gives the names of the instrument's built-in (service and setup) users.
/// </summary>
public interface IHardcodedUsersProvider
{
    HardcodedUserInfo GetHardcodedUserInfo();
}
