// Part of the stand-in for Koyashiro.PngChunkUtil (not served by NuGet): the CRC-32 PNG chunks carry
// (ISO 3309 polynomial 0xEDB88320, over chunk type and data).
namespace Koyashiro.PngChunkUtil
{
    internal static class Crc32
    {
        private static readonly uint[] Table = CreateTable();

        public static uint Compute(byte[] type, byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            crc = Update(crc, type);
            crc = Update(crc, data);
            return crc ^ 0xFFFFFFFFu;
        }

        private static uint Update(uint crc, byte[] bytes)
        {
            foreach (var b in bytes)
            {
                crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }

            return crc;
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                var c = n;
                for (var k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }

                table[n] = c;
            }

            return table;
        }
    }
}
