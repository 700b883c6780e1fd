// Stands in for Koyashiro.PngChunkUtil.Chunk (not served by NuGet): one PNG chunk
// (4-byte type, data, CRC-32 over type and data).
using System;
using System.Text;

namespace Koyashiro.PngChunkUtil
{
    public sealed class Chunk
    {
        private readonly byte[] _type;
        private readonly byte[] _data;

        private Chunk(byte[] type, byte[] data, uint crc)
        {
            _type = type;
            _data = data;
            Crc = crc;
        }

        public string ChunkType => Encoding.ASCII.GetString(_type);

        public ReadOnlySpan<byte> ChunkTypeBytes => _type;

        public ReadOnlySpan<byte> ChunkDataBytes => _data;

        public int Length => _data.Length;

        public uint Crc { get; }

        /// <summary>
        /// Makes a chunk of the given 4-letter type and data, computing its CRC; false when the type
        /// is not four ASCII letters.
        /// </summary>
        public static bool TryCreate(byte[] chunkType, byte[] chunkData, out Chunk chunk)
        {
            chunk = null;
            if (chunkType == null || chunkType.Length != 4 || chunkData == null)
            {
                return false;
            }

            foreach (var b in chunkType)
            {
                if (!((b >= 'A' && b <= 'Z') || (b >= 'a' && b <= 'z')))
                {
                    return false;
                }
            }

            var type = (byte[])chunkType.Clone();
            var data = (byte[])chunkData.Clone();
            chunk = new Chunk(type, data, Crc32.Compute(type, data));
            return true;
        }

        internal static Chunk FromFile(byte[] type, byte[] data, uint crc)
        {
            if (Crc32.Compute(type, data) != crc)
            {
                throw new FormatException($"CRC mismatch in chunk {Encoding.ASCII.GetString(type)}.");
            }

            return new Chunk(type, data, crc);
        }

        internal byte[] Type => _type;

        internal byte[] Data => _data;
    }
}
