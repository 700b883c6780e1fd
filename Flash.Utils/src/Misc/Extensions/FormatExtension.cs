/*
 * Shorthand extensions for Base64 conversion and UTF-8 encoding between strings and byte arrays.
 */
using System;
using System.Text;

namespace Flash.Utils.Misc.Extensions
{
    public static class FormatExtension
    {
        public static byte[] FromBase64String(this string base64) => Convert.FromBase64String(base64);
        public static string ToBase64String(this byte[] bytes) => Convert.ToBase64String(bytes);
        public static byte[] ToBytes(this string phrase) => Encoding.UTF8.GetBytes(phrase);
        /// <summary>
        /// Encodes only the first length characters, so length counts characters, not bytes; a
        /// length past the end of the string throws.
        /// </summary>
        public static byte[] ToBytes(this string phrase, int length) => Encoding.UTF8.GetBytes(phrase.ToCharArray(), 0, length);
        public static string ToEncodedString(this byte[] bytes) => Encoding.UTF8.GetString(bytes);
    }
}
