/*
 * Abstract base that records who created and last modified a record, and when, both as a user name
 * and as a client name.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Common
{
    [ExcludeFromCodeCoverage]
    public abstract class AuditableModel
    {
        public string CreatedByUser { get; set; }
        public DateTimeOffset CreatedOn { get; set; }
        public string ModifiedByUser { get; set; }
        public DateTimeOffset ModifiedOn { get; set; }
        public string CreatedByClient { get; set; }
        public string ModifiedByClient { get; set; }
    }
}
