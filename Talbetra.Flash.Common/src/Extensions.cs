/*
 * Extension helpers that return a collection's first element, parse an enum with a fallback, build
 * MD5 hex digests of an int array or a string, turn an int array into UTF-8 text, and run an
 * action under a time limit. The methods share no state and do not call one another. Each one
 * carries an Obsolete attribute with the error flag set, so any call site fails to compile.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Talbetra.Flash.Common
{
    public static class Extensions
    {
        [Obsolete("Unused and unmaintained", true)]
        public static T First<T>(this ICollection<T> collection)
        {
            // The method returns on the first pass of the loop, so only an empty collection
            // reaches the default(T) below, which is null for reference types and zero for
            // numbers.
            foreach (var item in collection)
                return item;
            return default(T);
        }

        [Obsolete("Unused and unmaintained", true)]
        public static T IfTryParseFailed<T>(this T defaultEnum, string strValue) where T : struct
        {
            T t;
            // The parse ignores case. Null or unparseable text returns the receiver itself, so the
            // receiver is both the target type and the fallback value.
            return Enum.TryParse(strValue, true, out t) ? t : defaultEnum;
        }

        [Obsolete("Unused and unmaintained", true)]
        public static string Md5(this int[] inputArr)
        {
            var sb = new StringBuilder();
            // A comma follows every element, including the last, so {1,2} is hashed as "1,2,".
            foreach (var i in inputArr)
                sb.AppendFormat("{0},", i);
            var chart = sb.ToString();

            using (var md5 = MD5.Create())
            {
                // ASCII is enough here because the text holds only digits, minus signs and commas.
                byte[] inputB = Encoding.ASCII.GetBytes(chart);
                byte[] hash = md5.ComputeHash(inputB);

                sb = new StringBuilder();
                for (var i = 0; i < hash.Length; i++)
                {
                    // "X2" writes two upper-case hex digits per byte, so the 16-byte digest
                    // becomes a 32-character string.
                    sb.Append(hash[i].ToString("X2"));
                }

                return sb.ToString();
            }
        }

        [Obsolete("Unused and unmaintained", true)]
        public static string Hash(this string secret)
        {
            using (var md5 = MD5.Create())
            {
                byte[] inputs = Encoding.UTF8.GetBytes(secret);
                byte[] hash = md5.ComputeHash(inputs);

                var sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    // The hex is lower-cased here but not in Md5, so the same digest bytes come
                    // out in different case from the two methods.
                    sb.Append(hash[i].ToString("X2").ToLower());
                }

                return sb.ToString();
            }
        }

        [Obsolete("Unused and unmaintained", true)]
        public static byte[] ByteArray(this int[] inputArr)
        {
            var sb = new StringBuilder();
            foreach (var i in inputArr)
                sb.AppendFormat("{0}\n", i);
            var chart = sb.ToString();
            return Encoding.UTF8.GetBytes(chart);
        }

        [Obsolete("Unused and unmaintained", true)]
        public static bool RunTimeout(this Action theAction, int timeoutMs)
        {
            // Wait returns false on timeout, but the task keeps running in the background. If the
            // action throws within the limit, Wait raises an AggregateException.
            return Task.Run(theAction).Wait(TimeSpan.FromMilliseconds(timeoutMs));
        }
    }
}
