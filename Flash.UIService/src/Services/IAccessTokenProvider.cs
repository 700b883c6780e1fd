namespace Flash.UIService.Services
{
    /// <summary>
    /// Access token of the current request.
    /// </summary>
    public interface IAccessTokenProvider
    {
        /// <returns>The bearer token of the current request, or null when it has none.</returns>
        string GetToken();
    }
}
