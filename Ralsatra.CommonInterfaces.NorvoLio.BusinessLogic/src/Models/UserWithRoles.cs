using System.Collections.Generic;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models
{
    public class UserWithRoles
    {
        public User User { get; set; }

        public IList<string> Roles { get; set; }

        public string ClientId { get; set; }
    }
}
