using System.IO;

namespace Flash.Utils.Cryptography
{
    /// <summary>
    ///     MD5 checksums; the work is done by <see cref="Talbetra.Flash.Common.MD5Calculator" />.
    /// </summary>
    public static class MD5Calculator
    {
        public static string GetMD5ChecksumRaw(Stream raw)
        {
            return Talbetra.Flash.Common.MD5Calculator.GetMD5ChecksumRaw(raw);
        }
    }
}
