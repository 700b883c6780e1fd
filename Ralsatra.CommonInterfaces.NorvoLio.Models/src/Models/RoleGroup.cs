using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Common;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Models
{
    /// <summary>
    ///     Role group class.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RoleGroup : AuditableModel
    {
        /// <summary>
        ///     Gets or sets the Client.
        /// </summary>
        [JsonIgnore]
        public Client Client { get; set; }

        /// <summary>
        ///     Gets or sets role group description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        ///     Gets or sets the Id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        ///     Gets or sets role group name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the roles of this group.
        /// </summary>
        public IList<Role> Roles { get; set; }

        /// <summary>
        ///     Gets or sets the users of this group.
        /// </summary>
        [JsonIgnore]
        public IList<User> Users { get; set; }
    }
}
