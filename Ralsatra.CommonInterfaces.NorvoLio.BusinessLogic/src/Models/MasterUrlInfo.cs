namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models
{
    /// <summary>
    /// The master server this instance forwards to (no Host: standalone) and its last known health.
    /// </summary>
    public class MasterUrlInfo
    {
        public string Host { get; set; }

        public int? HttpPortNumber { get; set; }

        public int? HttpsPortNumber { get; set; }

        public string CaThumbprint { get; set; }

        public bool IsHealthy { get; set; }

        public string Url => string.IsNullOrWhiteSpace(Host)
            ? null
            : HttpsPortNumber.HasValue ? $"https://{Host}:{HttpsPortNumber}" : $"https://{Host}";
    }
}
