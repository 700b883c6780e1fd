using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Flash.Features.LowLevel.AutoFocus.Core;

public abstract class ImageUtility
{
    /// <summary>
    /// Converts grayscale buffer to bitmap.
    /// </summary>
    /// <param name="data">Array holding the image.</param>
    /// <param name="width">Width of the image in pixels.</param>
    /// <param name="height">Height of the image in pixels.</param>
    /// <param name="bpp">Bits per pixel</param>
    public static Bitmap CopyDataToBitmap(byte[] data, int width, int height, int bpp)
    {
        int required_memory = GetMemoryRequirement(width, height, bpp);

        if (required_memory != data.Length)
            throw new Exception("invalid byte array");

        if (bpp > 8)
            throw new Exception("unsupported bit depth");

        Bitmap bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
        BitmapData? bmpdata = null;
        try
        {
            bmpdata = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            for (int y = 0; y < height; ++y)
            {
                Marshal.Copy(data, y * width, bmpdata.Scan0 + y * bmpdata.Stride, width);
            }
        }
        finally
        {
            if (bmpdata != null)
            {
                bmp.UnlockBits(bmpdata);
            }
        }
        #region Grayscale palette

        ColorPalette grayscale_palette = bmp.Palette;
        for (int i = 0; i < 256; ++i)
        {
            grayscale_palette.Entries[i] = Color.FromArgb(byte.MaxValue, i, i, i);
        }
        bmp.Palette = grayscale_palette;
        #endregion

        return bmp;
    }

    /// <summary>
    /// Gets ImageCodecInfo for a specified image file format.
    /// </summary>
    /// <param name="format">Image format.</param>
    /// <returns>An ImageCodecInfo reference to specified image format or null if a suitable encoder was not found.</returns>
    public static ImageCodecInfo? GetEncoder(ImageFormat format)
    {
        ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
        foreach (ImageCodecInfo codec in codecs)
        {
            if (codec.FormatID == format.Guid)
            {
                return codec;
            }
        }
        return null;
    }

    /// <summary>
    /// Calculates number of bytes required for an image of specified size and bit depth.
    /// </summary>
    /// <param name="width">Width of the image in pixels.</param>
    /// <param name="height">Height of the image in pixels.</param>
    /// <param name="bpp">Bits per pixel in the image.</param>
    public static int GetMemoryRequirement(int width, int height, int bpp, int stride = 0)
    {
        return (stride + ((bpp + 8 - 1) / 8)) * width * height;
    }
}
