using System;
using System.Security.Cryptography;
using System.Text;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers
{
    public static class ClientSecretHelper
    {
        /// <summary>
        /// A secret of this installation: derived from the machine name, the same at every start.
        /// </summary>
        public static string GetUniqueSecret()
        {
            var bytes = SHA256.HashData(Encoding.UTF8.GetBytes($"NorvoLio:{Environment.MachineName}"));
            return Convert.ToHexString(bytes);
        }
    }
}
