/*
 * Audit fields that AuditableEntityExtensions fills: who created and last changed a record, from
 * which client, and when.
 */
using System;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.Base
{
    public interface IAuditableEntity
    {
        string CreatedByUser { get; set; }
        DateTimeOffset CreatedOn { get; set; }
        string ModifiedByUser { get; set; }
        DateTimeOffset ModifiedOn { get; set; }
        string CreatedByClient { get; set; }
        string ModifiedByClient { get; set; }
    }
}
