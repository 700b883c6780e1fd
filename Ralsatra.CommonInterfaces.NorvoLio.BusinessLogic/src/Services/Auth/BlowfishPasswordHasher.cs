/*
 * Checks passwords that may be stored either as ASP.NET Core Identity base64 hashes or as bcrypt
 * strings. Base64 values go to the inherited PasswordHasher, and anything else is checked with
 * BCrypt.Net. A bcrypt match returns SuccessRehashNeeded, so Identity can store the password again
 * in its own format.
 */
using System;
using System.Buffers.Text;
using Microsoft.AspNetCore.Identity;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Auth
{
    public class BlowfishPasswordHasher : PasswordHasher<User>
    {
        public override PasswordVerificationResult VerifyHashedPassword(User user, string hashedPassword,
            string providedPassword)
        {
            if (hashedPassword == null)
            {
                throw new ArgumentNullException(nameof(hashedPassword));
            }

            if (providedPassword == null)
            {
                throw new ArgumentNullException(nameof(providedPassword));
            }

            // A bcrypt string contains '$' characters, which are not valid base64, so it fails
            // this test and falls through to the bcrypt branch.
            if (IsBase64String(hashedPassword))
            {
                return base.VerifyHashedPassword(user, hashedPassword, providedPassword);
            }

            if (VerifyHashedPasswordBcrypt(hashedPassword, providedPassword))
            {
                return PasswordVerificationResult.SuccessRehashNeeded;
            }

            return PasswordVerificationResult.Failed;
        }

        private static bool IsBase64String(string base64)
        {
            // The buffer is sized to the text length, which is always enough because decoded
            // base64 is shorter than its text. Only the success flag is used, and the decoded
            // bytes are thrown away.
            Span<byte> buffer = new Span<byte>(new byte[base64.Length]);
            return Convert.TryFromBase64String(base64, buffer, out _);
        }


        private static bool VerifyHashedPasswordBcrypt(string hashedPassword, string password)
        {
            return BCrypt.Net.BCrypt.Verify(text: password, hash: hashedPassword);
        }
    }
}
