using System;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Common;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Extensions
{
    /// <summary>
    ///     Extension method class for auditable model
    /// </summary>
    public static class AuditableModelExtensions
    {
        /// <summary>
        ///     Adds new  creation stamp.
        /// </summary>
        /// <param name="source">The auditable model.</param>
        /// <param name="userName">The creating username.</param>
        public static void SetCreationStamp(this AuditableModel source, string userName)
        {
            var currentTime = DateTimeOffset.UtcNow;
            source.CreatedBy = userName;
            source.ModifiedBy = userName;
            source.CreatedOn = currentTime;
            source.ModifiedOn = currentTime;
        }

        /// <summary>
        ///     Adds new modification stamp.
        /// </summary>
        /// <param name="source">The model.</param>
        /// <param name="userName">The modifying username.</param>
        // ReSharper disable once UnusedMember.Global
        public static void SetModificationStamp(this AuditableModel source, string userName)
        {
            source.ModifiedBy = userName;
            source.ModifiedOn = DateTimeOffset.UtcNow;
        }
    }
}
