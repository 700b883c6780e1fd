using System;
using System.Globalization;

namespace Talbetra.Flash.Driver.Illuminator;

/// <summary>
/// Colour of an RGB LED.
/// </summary>
public readonly struct LedColor
{
    public LedColor(byte r, byte g, byte b)
    {
        R = r;
        G = g;
        B = b;
    }

    public byte R { get; }

    public byte G { get; }

    public byte B { get; }

    public static LedColor FromArgb(byte r, byte g, byte b) => new(r, g, b);

    /// <summary>
    /// Parses "#RRGGBB" or "RRGGBB".
    /// </summary>
    public static LedColor FromHexColor(string hexColor)
    {
        var hex = (hexColor ?? throw new ArgumentNullException(nameof(hexColor))).TrimStart('#');
        if (hex.Length != 6)
            throw new FormatException($"'{hexColor}' is not a colour of the form #RRGGBB.");

        var value = int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return new LedColor((byte)(value >> 16), (byte)(value >> 8), (byte)value);
    }

    public override string ToString() => $"#{R:X2}{G:X2}{B:X2}";
}
