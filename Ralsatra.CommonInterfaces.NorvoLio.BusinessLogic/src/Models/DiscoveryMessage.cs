using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models
{
    /// <summary>
    /// Discovery message model
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DiscoveryMessage
    {
        /// <summary>
        /// Master host 
        /// </summary>
        public string MasterHost { get; set; }
        /// <summary>
        /// Master http port
        /// </summary>
        public int? MasterHttpPortNumber { get; set; }
        /// <summary>
        /// Master https port
        /// </summary>
        public int? MasterHttpsPortNumber { get; set; }
        /// <summary>
        /// Whether the source is a proxy
        /// </summary>
        public bool? IsProxy { get; set; }
        /// <summary>
        /// Whether the message is response
        /// </summary>
        public bool? IsResponse { get; set; }
        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; }
    }
}
