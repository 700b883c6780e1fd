using Ralsatra.CommonInterfaces.Common.Models.Helpers;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Extensions
{
    public static class StringExtensions
    {
        public static string Combine(this string baseUrl, string path)
        {
            return UrlHelper.Combine(baseUrl, path);
        }
    }
}
