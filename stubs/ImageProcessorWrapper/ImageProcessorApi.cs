/*
 * Stands in for the native image writer Flash.ExternLibs.ImageProcessorWrapper, which can't be had:
 * SaveImage takes the same arguments (a pointer to width x height 8-bit grey pixels, the target path
 * and the frame's RotationFlag as an int) and really writes the file with SkiaSharp. The format
 * follows the extension: .jpg/.jpeg as JPEG, anything else as PNG. Rotation: 0 none, 1 flip
 * vertical, 2 flip horizontal, 3 both, 4 a quarter turn clockwise.
 */
using System.Runtime.InteropServices;
using SkiaSharp;

namespace Flash.ExternLibs.ImageProcessorWrapper
{
    public static class ImageProcessorApi
    {
        private const int JPEG_QUALITY = 90;

        public static bool SaveImage(IntPtr data, string path, int width, int height, int rotation)
        {
            if (data == IntPtr.Zero || string.IsNullOrEmpty(path) || width <= 0 || height <= 0)
            {
                return false;
            }

            var pixels = new byte[width * height];
            Marshal.Copy(data, pixels, 0, pixels.Length);
            var quarterTurn = rotation == 4;
            var outWidth = quarterTurn ? height : width;
            var outHeight = quarterTurn ? width : height;

            using var bitmap = new SKBitmap(new SKImageInfo(outWidth, outHeight, SKColorType.Gray8, SKAlphaType.Opaque));
            var row = new byte[outWidth];
            for (var y = 0; y < outHeight; y++)
            {
                for (var x = 0; x < outWidth; x++)
                {
                    row[x] = pixels[SourceIndex(x, y, width, height, rotation)];
                }

                Marshal.Copy(row, 0, bitmap.GetPixels() + y * bitmap.RowBytes, outWidth);
            }

            using var image = SKImage.FromBitmap(bitmap);
            var extension = Path.GetExtension(path).ToLowerInvariant();
            var format = extension is ".jpg" or ".jpeg" ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png;
            using var encoded = image.Encode(format, JPEG_QUALITY);
            if (encoded == null)
            {
                return false;
            }

            using var file = File.Create(path);
            encoded.SaveTo(file);
            return true;
        }

        /// <summary>
        /// Index in the source of the pixel that lands at (x, y) of the written image.
        /// </summary>
        private static int SourceIndex(int x, int y, int width, int height, int rotation) => rotation switch
        {
            1 => (height - 1 - y) * width + x,
            2 => y * width + (width - 1 - x),
            3 => (height - 1 - y) * width + (width - 1 - x),
            4 => (height - 1 - x) * width + y,
            _ => y * width + x
        };
    }
}
