namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    /// <summary>
    ///     Status values for adding a UserRole
    /// </summary>
    public enum AddRoleStatus
    {
        Success,
        AlreadyExists
    }
}
