/*
 * Holds one captured frame as a private copy of its raw pixel bytes, together with its capture
 * metadata, and can write it to disk. Save chooses a route from the caller's flag. On Windows,
 * CopyDataToBitmap builds an 8-bit grayscale Bitmap and saves it. On Linux, the buffer is pinned
 * and its address is passed to the native ImageProcessorApi, with retries. Both routes read
 * RawData's underlying array through GetBuffer, and Dispose releases that stream.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Flash.ExternLibs.ImageProcessorWrapper;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Core
{
    public sealed class DefaultFrame : IFrame
    {
        public DefaultFrame(byte[] rawImage,
            int width, int height, int bitPerPixel, RotationFlag rotationFlag,
            DateTime imageCapturingStartTime, DateTime imageCapturingEndTime,
            double shutterInMicroseconds, double gain, BlackLevels blackLevels, Sharpening sharpening)
        {
            // Copies the caller's array, so later changes to that array do not alter the frame.
            var tmpArray = rawImage.ToArray();

            // publiclyVisible is true so that GetBuffer works in the save methods. The stream
            // spans the whole copy from index 0, so that buffer holds exactly the pixel bytes.
            RawData = new MemoryStream(tmpArray, 0, rawImage.Length,
                true, true);

            Width = width;
            Height = height;
            BitPerPixel = bitPerPixel;
            RotationFlag = rotationFlag;
            ImageCapturingEndTimeUtc = imageCapturingEndTime;
            ImageCapturingStartTimeUtc = imageCapturingStartTime;
            ShutterInMicroseconds = shutterInMicroseconds;
            Gain = gain;
            BlackLevels = blackLevels;
            Sharpening = sharpening;
        }

        public DateTime ImageCapturingStartTimeUtc { get; set; }
        public DateTime ImageCapturingEndTimeUtc { get; set; }

        public double ShutterInMicroseconds { get; }
        public double Gain { get; }
        public BlackLevels BlackLevels { get; }

        public Sharpening Sharpening { get; }

        public int Width { get; }
        public int Height { get; }
        public int BitPerPixel { get; }
        public MemoryStream RawData { get; }
        public RotationFlag RotationFlag { get; }

        /// <summary>
        /// Copies a tightly packed array, one byte per pixel, into an 8bpp indexed Bitmap row by
        /// row. It works row by row because each Bitmap row starts at Scan0 plus y times Stride,
        /// which can be wider than the image width. A gray ramp palette then maps index i to gray
        /// level i.
        /// </summary>
        public static Bitmap CopyDataToBitmap(byte[] data, int width, int height, int bpp)
        {
            // Holds the total byte count the array must match exactly; for a 640x480 frame at bpp
            // 8 it is 307,200.
            var stride = GetMemoryRequirement(width, height, bpp);
            if (stride != data.Length) throw new Exception("invalid byte array");
            if (bpp > 8) throw new Exception("unsupported bit depth");

            var bitmap = new Bitmap(width, height, PixelFormat.Format8bppIndexed);

            BitmapData bitmapData = null;

            try
            {
                bitmapData = bitmap.LockBits(
                    new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                    ImageLockMode.WriteOnly, bitmap.PixelFormat);

                for (var y = 0; y < height; y++)
                    Marshal.Copy(data, y * width, bitmapData.Scan0 + y * bitmapData.Stride, width);
            }
            finally
            {
                if (bitmapData != null) bitmap.UnlockBits(bitmapData);
            }

            var palette = bitmap.Palette;

            for (var i = 0; i < 256; i++)
                palette.Entries[i] = Color.FromArgb(255, i, i, i);

            bitmap.Palette = palette;
            return bitmap;
        }

        /// <summary>
        /// Rounds bpp up to whole bytes with (bpp+7)/8, adds stride, then multiplies by the pixel
        /// count. For example, bpp 8 gives 1 byte per pixel, and bpp 12 gives 2, so a 100x10 image
        /// at bpp 12 needs 2,000 bytes.
        /// </summary>
        public static int GetMemoryRequirement(int width, int height, int bpp, int stride = 0)
        {
            return (stride + ((bpp + 8 - 1) / 8)) * width * height;
        }


        /// <summary>
        /// Save the image to the specified path.
        /// </summary>
        public void Save(string path, bool isLinux)
        {
            if (isLinux)
                LinuxSave(path);
            else
                WindowsSave(path);
        }

        public void Dispose()
        {
            RawData?.Dispose();
        }

        private void WindowsSave(string path)
        {
            using var bmp = CopyDataToBitmap(RawData.GetBuffer(), Width, Height, BitPerPixel);
            bmp.Save(path);
        }

        private void LinuxSave(string path)
        {
            // Pinned so the garbage collector cannot move the array while native code reads
            // through its address. The handle is freed in the finally, before any throw below.
            var pin = GCHandle.Alloc(RawData.GetBuffer(), GCHandleType.Pinned);
            try
            {
                var memoryIntPtr = pin.AddrOfPinnedObject();

                const int tryCount = 3;

                // Makes up to three attempts. A false result retries at once, and an exception
                // waits 10 ms before the next try, except after the last one. If no attempt
                // returns true, the method throws after the loop.
                for (var i = 0; i < tryCount; i++)
                {
                    try
                    {
                        var saveResult
                            = ImageProcessorApi.SaveImage(memoryIntPtr, path, Width, Height, (int)RotationFlag);

                        if (saveResult) return;
                    }
                    catch
                    {
                        var isLast = i == tryCount - 1;

                        if (!isLast)
                            Thread.Sleep(10);
                    }
                }
            }
            finally
            {
                pin.Free();
            }

            throw new InvalidOperationException($"Unable to save image under path: '{path}'.");
        }
    }
}
