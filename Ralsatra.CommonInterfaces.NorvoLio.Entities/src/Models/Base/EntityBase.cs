/*
 * Adds a primary key Id of type T to the audit fields, for entities with their own single
 * identifier.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.Base
{
    [ExcludeFromCodeCoverage]
    public abstract class EntityBase<T>: AuditableEntity
    {
        [Key]
        public T Id { get; set; }
    }
}
