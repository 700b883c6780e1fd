/*
 * Abstract base holding audit fields: which user and which client created and last modified an
 * entity, and when.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.Base
{
    [ExcludeFromCodeCoverage]
    public abstract class AuditableEntity: IAuditableEntity
    {
        public string CreatedByUser { get; set; }
        public System.DateTimeOffset CreatedOn { get; set; }
        public string ModifiedByUser { get; set; }

        /// <summary>
        /// As a concurrency token, EF Core puts the loaded value in each update's WHERE clause and
        /// fails the save if the row changed in the meantime.
        /// </summary>
        [ConcurrencyCheck]
        public System.DateTimeOffset ModifiedOn { get; set; }
        public string CreatedByClient { get; set; }
        public string ModifiedByClient { get; set; }
    }
}
