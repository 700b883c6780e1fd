/*
 * Stamps IAuditableEntity records with the acting user, client and UTC time. SetCreationStamp
 * fills the created and modified fields alike. SetModificationStamp changes only the modified
 * fields, so creation values keep their first setting.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.Base;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Extensions
{
    [ExcludeFromCodeCoverage]
    internal static class AuditableEntityExtensions
    {
        public static void SetCreationStamp(this IAuditableEntity source, string userName, string clientName)
        {
            source.CreatedByUser = userName;
            source.ModifiedByUser = userName;

            source.CreatedByClient = clientName;
            source.ModifiedByClient = clientName;

            // The clock is read once, so a new record's CreatedOn and ModifiedOn are exactly
            // equal.
            var now = DateTimeOffset.UtcNow;
            source.CreatedOn = now;
            source.ModifiedOn = now;
        }

        public static void SetModificationStamp(this IAuditableEntity source, string userName, string clientName)
        {
            source.ModifiedByUser = userName;
            source.ModifiedByClient = clientName;

            source.ModifiedOn = DateTimeOffset.UtcNow;
        }
    }
}
