/*
 * Flat view of one role: id, name, display name, description, the client id it belongs to, its two
 * required flags and a ConcurrencyStamp string.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class RoleViewModel
    {
        public string ClientId { get; set; }

        public string Description { get; set; }

        public string DisplayName { get; set; }

        public string Id { get; set; }

        public bool IsRequired { get; set; }

        public bool RequireAssignedUser { get; set; }

        public string Name { get; set; }

        public string ConcurrencyStamp { get; set; }
    }
}
