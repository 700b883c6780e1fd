/*
 * User record imported during migration, carrying status flags, an existing password hash and role
 * names; MigrationUserValidator requires non-empty first and last names.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class MigrationUser
    {
        public MigrationUser()
        {
            // RoleNames starts as an empty list, so a user with no roles holds an empty list
            // rather than null unless a caller assigns null.
            RoleNames = new List<string>();
        }

        [MaxLength(255)]
        public string FirstName { get; set; }

        public string Id { get; set; }

        public bool IsActive { get; set; }

        public bool IsEditable { get; set; }

        public bool IsHidden { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsPasswordChangeForced { get; set; }

        [MaxLength(255)]
        public string LastName { get; set; }

        public string PasswordHash { get; set; }

        public IList<string> RoleNames { get; set; }
    }
}
