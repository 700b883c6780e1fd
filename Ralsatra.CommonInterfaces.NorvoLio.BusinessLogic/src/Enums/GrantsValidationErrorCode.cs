namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Enums
{
    /// <summary>
    /// Sent by name as error_description of a refused password grant.
    /// </summary>
    public enum GrantsValidationErrorCode
    {
        E01, // incorrect user name or password
        E02, // user inactive or deleted
        E03, // password expired
        E04 // user locked out
    }
}
