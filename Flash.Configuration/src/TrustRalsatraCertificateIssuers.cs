/*
 * Holds one required X509Certificate string; deserialization fails when it is missing or null.
 */
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class TrustRalsatraCertificateIssuers
    {
        [JsonProperty(Required = Required.Always)]
        public string X509Certificate
        {
            get; set;
        }
    }
}
