/*
 * Abstract base that gives an entity a primary key whose type each subclass picks through T, plus
 * who-and-when fields for creation and last change.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities
{
    [ExcludeFromCodeCoverage]
    public abstract class EntityBase<T>
    {
        public string CreatedBy { get; set; }
        public DateTimeOffset CreatedOn { get; set; }
        /// <summary>
        /// Data annotation marking Id as the entity's primary key for mapping.
        /// </summary>
        [Key]
        public T Id { get; set; }
        public string ModifiedBy { get; set; }
        public DateTimeOffset ModifiedOn { get; set; }
    }
}
