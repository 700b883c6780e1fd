/*
 * Computes MD5 digests as 32-character lowercase hex strings, either from a file path or from an
 * open stream.
 */
namespace Talbetra.Flash.Common
{
    using System.IO;
    using System.Security.Cryptography;

    public static class MD5Calculator
    {
        public static string GetMD5ChecksumFrom(string filePath)
        {
            string result = "";
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(filePath))
                {
                    var hash = md5.ComputeHash(stream);
                    // BitConverter gives "AB-CD-…"; removing the hyphens and lower-casing turns it
                    // into "abcd…".
                    result = System.BitConverter.ToString(hash)
                        .Replace("-", "")
                        .ToLowerInvariant();
                }
            }

            return result;
        }

        public static string GetMD5ChecksumRaw(Stream raw)
        {
            // A null stream is reported as FileNotFoundException.
            if (raw == null)
                throw new FileNotFoundException();

            string result = "";
            using (var md5 = MD5.Create())
            {
                // The hash covers the stream from its current position to its end. The stream is
                // left open and positioned at its end, and the caller still owns it.
                var hash = md5.ComputeHash(raw);
                result = System.BitConverter.ToString(hash)
                    .Replace("-", "")
                    .ToLowerInvariant();
            }

            return result;
        }
    }
}
