/*
 * Audited key-value setting whose string Key is also the primary key, so each key is stored at
 * most once.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.Base;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models
{
    [ExcludeFromCodeCoverage]
    public class Setting: AuditableEntity
    {
        [Key] public string Key { get; set; }
        public string Value { get; set; }
    }
}
