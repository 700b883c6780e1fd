/*
 * Builds version-1-style identifier strings from the current millisecond time, a 14-bit clock
 * sequence and the first Ethernet adapter's address. A lazily created singleton holds the
 * sequence, the last time seen and the address, and Generate reads and updates that shared state
 * without locking. The first use creates it and throws if no Ethernet adapter exists.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Talbetra.Flash.Common
{
    public sealed class UuidV1
    {
        private static readonly Lazy<UuidV1> lazy = new Lazy<UuidV1>(() => { return new UuidV1(); });
        private int _clockSeq;
        private long _lastTime;
        private static DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private string _macAddress;
        private UuidV1()
        {
            using (var rng = new RNGCryptoServiceProvider())
            {
                var bytes = new byte[8];

                rng.GetBytes(bytes);

                var value = BitConverter.ToInt64(bytes, 0);

                // Folds the random bits into a starting clock sequence masked to 14 bits
                // (0–16383).
                _clockSeq = (int)((value >> 32) | (value & 0xffff) << 8) & 0x3fff;
            }

            _lastTime = GetUnixTimeMilliseconds();
            _macAddress = GetDefaultMacAddress();
        }

        public static UuidV1 Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        public static string GetDefaultMacAddress()
        {
            var adapters = NetworkInterface.GetAllNetworkInterfaces();
            // Takes the first Ethernet-type adapter in enumeration order, whatever its operational
            // status.
            var adapter = adapters.FirstOrDefault(intf => intf.NetworkInterfaceType == NetworkInterfaceType.Ethernet);

            if (adapter == null) throw new InvalidOperationException("there is no ethernet device connected to this instrument ");

            // PhysicalAddress.ToString gives hex digits with no separators, and Generate
            // lowercases them.
            return adapter.GetPhysicalAddress().ToString();
        }

        public static string Generate()
        {
            var now = GetUnixTimeMilliseconds();
            long nanos = 0; // NOTE: assume time is less than 1 millisecond

            // NOTE: adjusting the clock sequence in case the generator is ran again within the same millisecond
            if (now <= Instance._lastTime)
            {
                // This runs when the clock reads the same as or earlier than on the previous call;
                // the sequence wraps from 16383 to 0.
                Instance._clockSeq = (Instance._clockSeq + 1) & 0x3fff;
            }

            Instance._lastTime = now;

            // Adds a fixed offset to the millisecond count before it is split into fields.
            now += 12219292800000L;

            var uuid = new byte[10];

            // The low 28 bits of milliseconds times 10000, reduced mod 2^32, fill bytes 0–3; nanos
            // is always 0.
            var tl = ((now & 0xfffffff) * 10000 + nanos) % 4294967296;
            // Milliseconds times 10000, divided by 2^32, kept to 28 bits, feed bytes 4–7.
            var tmh = ((now * 10000) / 4294967296) & 0xfffffff;

            uuid[0] = (byte)((tl & (0xffL << 24)) >> 24);
            uuid[1] = (byte)((tl & (0xffL << 16)) >> 16);
            uuid[2] = (byte)((tl & (0xffL << 08)) >> 08);
            uuid[3] = (byte)((tl & (0xffL << 00)) >> 00);

            uuid[4] = (byte)((tmh & (0xffL << 08)) >> 8);
            uuid[5] = (byte)((tmh & (0xffL << 00)) >> 0);

            // OR-ing 0x10 sets the version nibble to 1.
            uuid[6] = (byte)(((tmh & (0xfL << 24)) >> 24) | 0x10);
            uuid[7] = (byte)((tmh & (0xffL << 16)) >> 16);

            // The top 6 sequence bits get 0x80 for the variant; e.g. sequence 0x1234 gives bytes
            // 0x92 and 0x34.
            uuid[8] = (byte)(((Instance._clockSeq & 0x3f00) >> 8) | 0x80);
            uuid[9] = (byte)(Instance._clockSeq & 0xff);

            var buffer = new StringBuilder();
            buffer.AppendFormat("{0:x2}{1:x2}", uuid[0], uuid[1]);
            buffer.AppendFormat("{0:x2}{1:x2}-", uuid[2], uuid[3]);
            buffer.AppendFormat("{0:x2}{1:x2}-", uuid[4], uuid[5]);
            buffer.AppendFormat("{0:x2}{1:x2}-", uuid[6], uuid[7]);
            buffer.AppendFormat("{0:x2}{1:x2}-", uuid[8], uuid[9]);
            // The address is the final group after the last dash.
            buffer.Append(Instance._macAddress);

            return buffer.ToString().ToLower();
        }

        static long GetUnixTimeMilliseconds()
        {
            return (long)(DateTime.UtcNow - _epoch).TotalMilliseconds;
        }
    }
}
