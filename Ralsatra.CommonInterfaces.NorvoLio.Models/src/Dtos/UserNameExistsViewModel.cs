/*
 * Answer to a user name lookup: true when the name exists.
 */
namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    public class UserNameExistsViewModel
    {
        public bool UserNameExists { get; set; }
    }
}
