/*
 * User operations take two paths. Reads and the post-update reload go through the inherited entity
 * repository. Creation, deletion, password and role changes go through ASP.NET Core Identity's
 * UserManager, so its validation, hashing and normalisation apply. Models are mapped to
 * NorvoLioUserIdentity on the way in and back to User on the way out. Most write methods report
 * failure in the returned IdentityResult.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.DataAccessLayer.Repositories
{
    public class UserRepository : BaseReadonlyModelRepository<User, NorvoLioUserIdentity, string>, IUserRepository
    {
        private readonly IReadonlyRepository<NorvoLioRole, string> _roleRepository;

        private readonly UserManager<NorvoLioUserIdentity> _userManager;
        public UserRepository(UserManager<NorvoLioUserIdentity> userManager,
                              IReadonlyRepository<NorvoLioUserIdentity, string> userRepository,
                              IReadonlyRepository<NorvoLioRole, string> roleRepository,
                              IMapper mapper) : base(userRepository, mapper)
        {
            _userManager = userManager;
            _roleRepository = roleRepository;
        }

        public async Task<IEnumerable<Role>> GetUserRoles(string userId)
        {
            NorvoLioUserIdentity user = await ReadonlyRepository.GetById(userId);
            // GetRolesAsync yields names only, so the role repository is queried with a name
            // filter to get full role records. For example, a user in "Admin" and "Editor" gets
            // the two role entities whose Name is in that list.
            IList<string> roles = await _userManager.GetRolesAsync(user);
            return (await _roleRepository.Get(x => roles.Contains(x.Name))).Select(x => Mapper.Map<Role>(x));
        }

        public async Task<(IdentityResult Result, User User)> Add(User user)
        {
            NorvoLioUserIdentity applicationUser = Mapper.Map<NorvoLioUserIdentity>(user);
            // A new GUID string is assigned only when the mapped model carries no id; a supplied
            // id is kept.
            if (string.IsNullOrEmpty(applicationUser.Id))
                applicationUser.Id = global::System.Guid.NewGuid().ToString();

            IdentityResult result;
            // A null or empty password creates an account with no password set; otherwise
            // UserManager validates and hashes the given password.
            if (string.IsNullOrEmpty(user.Password))
                result = await _userManager.CreateAsync(applicationUser);
            else
                result = await _userManager.CreateAsync(applicationUser, user.Password);

            // A mapped user is returned only on success; on failure the caller gets a null user
            // and reads result.Errors.
            User userResult = result.Succeeded ? Mapper.Map<User>(applicationUser) : null;
            return (result, userResult);
        }

        public async Task<IdentityResult> Remove(string userId)
        {
            NorvoLioUserIdentity applicationUser = await _userManager.FindByIdAsync(userId);
            return await _userManager.DeleteAsync(applicationUser);
        }

        public async Task SetPasswordHash(string userId, string passwordHash)
        {
            // The value is stored as the hash verbatim, with no hashing step here, so it must
            // already be a hash.
            NorvoLioUserIdentity user = await _userManager.FindByIdAsync(userId);
            user.PasswordHash = passwordHash;
            await _userManager.UpdateAsync(user);
        }

        public async Task<(IdentityResult Result, User User)> Update(User user)
        {
            NorvoLioUserIdentity applicationUser = await _userManager.FindByIdAsync(user.Id);
            // Mapping onto the loaded instance, rather than building a new one, keeps members the
            // mapping does not set and updates the entity UserManager loaded.
            NorvoLioUserIdentity changedApplicationUser = Mapper.Map(user, applicationUser);
            IdentityResult result = await _userManager.UpdateAsync(changedApplicationUser);

            // The user is read again with user roles and role groups eagerly loaded, so the
            // returned model carries its role data. This read runs even when the update failed,
            // but its result is then discarded.
            NorvoLioUserIdentity finalApplicationUser =
                (await ReadonlyRepository.Get(u => u.Id == user.Id, include:
                       x => x.Include(ue => ue.UserRoles).ThenInclude(ur => ur.Role)
                             .Include(ue => ue.RoleGroups).ThenInclude(rg => rg.Roles))
                  )
               .FirstOrDefault();
            User userResult = result.Succeeded ? Mapper.Map<User>(finalApplicationUser) : null;

            return (result, userResult);
        }

        public async Task<IdentityResult> ChangeUserPassword(string userId, string currentPassword, string newPassword)
        {
            NorvoLioUserIdentity user = await _userManager.FindByIdAsync(userId);
            // ChangePasswordAsync verifies currentPassword before replacing it and reports a
            // mismatch in the result.
            return await _userManager.ChangePasswordAsync(user, currentPassword, newPassword);
        }

        public async Task<IdentityResult> ChangeOtherUserPassword(string userId, string userIdToChange, string newPassword)
        {
            NorvoLioUserIdentity user = await _userManager.FindByIdAsync(userId); // actioning user
            // The actioning user is only checked for existence; an unknown id yields a failed
            // result instead of an exception.
            if (user == null)
                return IdentityResult.Failed(new IdentityError()
                { Description = "User not permitted to change password." });
            NorvoLioUserIdentity userToChange = await _userManager.FindByIdAsync(userIdToChange);
            if (userToChange == null)
                return IdentityResult.Failed(new IdentityError()
                { Description = "User to change not found." });
            // Hashing and saving directly skips the current-password check that ChangeUserPassword
            // goes through.
            userToChange.PasswordHash = _userManager.PasswordHasher.HashPassword(userToChange, newPassword);
            return await _userManager.UpdateAsync(userToChange);
        }

        public async Task<IdentityResult> AssignRole(string userId, string roleName)
        {
            NorvoLioUserIdentity user = await _userManager.FindByIdAsync(userId);
            return await _userManager.AddToRoleAsync(user, roleName);
        }

        public async Task<IdentityResult> UnassignRole(string userId, string roleName)
        {
            NorvoLioUserIdentity user = await _userManager.FindByIdAsync(userId);
            return await _userManager.RemoveFromRoleAsync(user, roleName);
        }

        public async Task<NorvoLioUserIdentity> GetUserByUserName(string userName)
        {
            NorvoLioUserIdentity result = await _userManager.FindByNameAsync(userName);
            if (result != null)
            {
                // FindByNameAsync matches on the normalised name, which with the default
                // upper-casing normaliser ignores case. This ordinal comparison then rejects any
                // difference in case. For example, a stored "Alice" looked up as "alice" returns
                // null.
                return userName.Equals(result.UserName) ? result : null;
            }
            return default;
        }
    }
}
