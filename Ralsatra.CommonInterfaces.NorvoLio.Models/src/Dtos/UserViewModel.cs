/*
 * Full user view combining profile fields, status flags, the user's roles and role groups, a
 * password field and a concurrency stamp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class UserViewModel
    {
        public UserViewModel()
        {
            // Both lists start empty, so a newly built view has empty rather than null collections
            // and Newtonsoft.Json writes [] for them.
            Roles = new List<RoleViewModel>();
            RoleGroups = new List<RoleGroupLightModel>();
        }

        public string Email { get; set; }
        public string FirstName { get; set; }
        public string Id { get; set; }
        public bool IsActive { get; set; }
        public bool IsEditable { get; set; }
        public bool IsHidden { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsLocal { get; set; }
        public bool IsPasswordChangeForced { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// MustChangePassword and LastPasswordChangedDate are marked JsonIgnore, so Newtonsoft.Json
        /// neither writes them to nor reads them from JSON, unlike every other property here.
        /// </summary>
        [JsonIgnore]
        public bool MustChangePassword { get; set; }
        [JsonIgnore]
        public DateTime LastPasswordChangedDate { get; set; }
        public string Password { get; set; }
        public string PhoneNumber { get; set; }
        public IList<RoleGroupLightModel> RoleGroups { get; set; }
        public IList<RoleViewModel> Roles { get; set; }
        public string UserName { get; set; }
        public string ConcurrencyStamp { get; set; }
    }
}
