using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models
{
    /// <summary>
    /// Health check response model
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class HealthCheckResponse
    {
        /// <summary>
        /// Whether the service is up and running
        /// </summary>
        public string Status { get; set; }
    }
}
