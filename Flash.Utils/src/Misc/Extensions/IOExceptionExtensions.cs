using System.IO;

namespace Flash.Utils.Misc.Extensions
{
    public static class IOExceptionExtensions
    {
        public static bool DiskFull(this IOException exception)
        {
            var hr = exception.HResult;
            return hr == -2147024857 // Win32 disk full error code
                   || hr == -2147024784; // Win32 no space left error code
        }
    }
}
