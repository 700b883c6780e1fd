
/*
 * Holds the service and setup user names as two plain strings.
 */
namespace Flash.DataModel.Service;

public class HardcodedUserInfo
{
    public string ServiceUser { get; set; }
    public string SetupUser { get; set; }
}
