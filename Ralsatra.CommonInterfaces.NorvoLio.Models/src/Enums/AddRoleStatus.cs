/*
 * Outcome of adding one role; Success is 0, so an unset value reads as Success.
 */
namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Enums
{
    public enum AddRoleStatus
    {
        Success,
        AlreadyExists
    }
}
