// Stands in for Koyashiro.PngChunkUtil.PngWriter (not served by NuGet): joins chunks into PNG file bytes
// (signature, then length, type, data and CRC of each chunk).
using System.Buffers.Binary;
using System.IO;

namespace Koyashiro.PngChunkUtil
{
    public static class PngWriter
    {
        public static byte[] WriteBytes(Chunk[] chunks)
        {
            using var stream = new MemoryStream();
            stream.Write(PngReader.Signature, 0, PngReader.Signature.Length);
            var word = new byte[4];
            foreach (var chunk in chunks)
            {
                BinaryPrimitives.WriteUInt32BigEndian(word, (uint)chunk.Data.Length);
                stream.Write(word, 0, 4);
                stream.Write(chunk.Type, 0, 4);
                stream.Write(chunk.Data, 0, chunk.Data.Length);
                BinaryPrimitives.WriteUInt32BigEndian(word, chunk.Crc);
                stream.Write(word, 0, 4);
            }

            return stream.ToArray();
        }
    }
}
