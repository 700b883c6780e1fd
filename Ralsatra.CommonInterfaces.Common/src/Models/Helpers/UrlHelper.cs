namespace Ralsatra.CommonInterfaces.Common.Models.Helpers
{
    public static class UrlHelper
    {
        public static string Combine(string baseUrl, string path)
        {
            return $"{baseUrl?.TrimEnd('/')}/{path?.TrimStart('/')}";
        }
    }
}
