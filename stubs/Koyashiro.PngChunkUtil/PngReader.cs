// Stands in for Koyashiro.PngChunkUtil.PngReader (not served by NuGet): splits a PNG file into its chunks,
// checking the signature and each chunk's CRC.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;

namespace Koyashiro.PngChunkUtil
{
    public static class PngReader
    {
        internal static readonly byte[] Signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        public static Chunk[] ReadBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length < Signature.Length || !bytes.AsSpan(0, Signature.Length).SequenceEqual(Signature))
            {
                throw new FormatException("Not a PNG file (signature missing).");
            }

            var chunks = new List<Chunk>();
            var offset = Signature.Length;
            while (offset < bytes.Length)
            {
                if (offset + 12 > bytes.Length)
                {
                    throw new FormatException("Truncated PNG chunk.");
                }

                var length = (int)BinaryPrimitives.ReadUInt32BigEndian(bytes.AsSpan(offset));
                if (length < 0 || offset + 12 + length > bytes.Length)
                {
                    throw new FormatException("Truncated PNG chunk.");
                }

                var type = bytes.AsSpan(offset + 4, 4).ToArray();
                var data = bytes.AsSpan(offset + 8, length).ToArray();
                var crc = BinaryPrimitives.ReadUInt32BigEndian(bytes.AsSpan(offset + 8 + length));
                chunks.Add(Chunk.FromFile(type, data, crc));
                offset += 12 + length;
            }

            return chunks.ToArray();
        }
    }
}
