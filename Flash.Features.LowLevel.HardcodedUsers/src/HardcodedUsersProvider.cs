using Flash.DataModel.Service;
using Flash.Features.LowLevel.HardcodedUsers.Abstractions;

namespace Flash.Features.LowLevel.HardcodedUsers;

public sealed class HardcodedUsersProvider : IHardcodedUsersProvider
{
    internal const string ServiceUserName = "service";
    internal const string SetupUserName = "setup";

    public HardcodedUserInfo GetHardcodedUserInfo() => new() { ServiceUser = ServiceUserName, SetupUser = SetupUserName };
}
