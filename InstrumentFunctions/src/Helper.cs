/*
 * Reads an assembly file's PE linker timestamp and converts big-endian bytes to float; the public
 * overload forwards the assembly's file location to the private reader.
 */
using System;
using System.IO;
using System.Reflection;

namespace InstrumentFunctions
{
    static class Helper
    {
        public static DateTime GetLinkerTimestampUtc(Assembly assembly)
        {
            return GetLinkerTimestampUtc(assembly.Location);
        }

        public static float FloatConversion(byte[] bytes)
        {

            // Reverses the caller's array in place, so the big-endian bytes {0x3F,0x80,0,0} read
            // as 1.0f; needs at least four bytes.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToSingle(bytes, 0);

        }

        private static DateTime GetLinkerTimestampUtc(string filePath)
        {
            var buffer = new byte[2048];

            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                stream.Read(buffer, 0, buffer.Length);



            // Offset 0x3C holds where the PE header starts; the timestamp sits 8 bytes past it, as
            // seconds since 1970.
            var offset = BitConverter.ToInt32(buffer, 0x3C);
            var secondsSince1970 = BitConverter.ToInt32(buffer, checked(offset + 0x08));
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);


            return epoch.AddSeconds(secondsSince1970);



        }
    }
}
