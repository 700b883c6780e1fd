using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

namespace Flash.Features.LowLevel.AutoFocus.Core.Computers;

/// <summary>
/// Sharpness of a grayscale frame (Brenner gradient): mean of the squared differences between
/// pixels two columns apart, divided by the mean intensity so that brighter frames do not score
/// higher. Works on the raw buffer (8 or 16 bits per pixel, little endian), no imaging library.
/// </summary>
public sealed class FocusScoreComputer : IFocusScoring
{
    public double GetFocusScore(IFrame frame)
    {
        var data = frame.RawData.GetBuffer();
        var bytesPerPixel = (frame.BitPerPixel + 7) / 8;
        int width = frame.Width, height = frame.Height;
        if (width < 3 || height < 1)
        {
            return 0;
        }

        double sum = 0, gradient = 0;
        for (var y = 0; y < height; y++)
        {
            var row = y * width;
            for (var x = 0; x < width; x++)
            {
                var value = Pixel(data, row + x, bytesPerPixel);
                sum += value;
                if (x + 2 < width)
                {
                    var diff = Pixel(data, row + x + 2, bytesPerPixel) - value;
                    gradient += diff * diff;
                }
            }
        }

        var mean = sum / ((double)width * height);
        var brenner = gradient / ((double)(width - 2) * height);
        return mean > 0 ? brenner / mean : 0;
    }

    private static double Pixel(byte[] data, int index, int bytesPerPixel) =>
        bytesPerPixel == 2
            ? data[index * 2] | (data[index * 2 + 1] << 8)
            : data[index];
}
