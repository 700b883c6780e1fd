/*
 * An immutable IPv4 subnet mask value. The constructor rejects any four octets whose 32 bits are
 * not a run of ones followed by zeros, so every instance holds a valid mask. TryParseExact goes
 * from text to the IpUtils format check, then to octets, then to the bit check, and returns null
 * instead of throwing. Cidr counts the one bits.
 */
using System;
using System.Numerics;

namespace Flash.Features.Business.NetworkConfigurator.Core;

internal sealed record SubnetMask
{
    private readonly byte[] _octets;

    /// <summary>
    /// Throws ArgumentException for non-contiguous masks such as 255.0.255.0.
    /// </summary>
    public SubnetMask(byte a, byte b, byte c, byte d)
    {
        _octets = new byte[]
        {
            a, b, c, d
        };

        uint rawValue = CombineOctetValues(_octets);
        if (!ValidateBitMask(rawValue))
        {
            throw new ArgumentException(@"Given values does not represent correct subnet mask.");
        }
    }

    public int Cidr => BitOperations.PopCount(CombineOctetValues(_octets));

    public bool Equals(SubnetMask other)
    {
        return other is not null && CombineOctetValues(_octets) == CombineOctetValues(other._octets);
    }

    public override int GetHashCode()
    {
        return CombineOctetValues(_octets).GetHashCode();
    }

    public override string ToString()
    {
        return ToMachineString();
    }

    public string ToMachineString()
    {
        return $"{_octets[0]}.{_octets[1]}.{_octets[2]}.{_octets[3]}";
    }

    public static SubnetMask TryParseExact(string subnetMask)
    {
        // Null, malformed or non-contiguous text gives null, so the constructor's exception is
        // never reached from here.
        if (!ValidateSubnetMask(subnetMask))
            return null;

        byte[] octets = GetOctetValues(subnetMask);
        return new SubnetMask(octets[0], octets[1], octets[2], octets[3]);
    }

    public static bool ValidateSubnetMask(string subnetMask)
    {
        if (!IpUtils.ValidateIpAddress(subnetMask))
            return false;

        byte[] octets = GetOctetValues(subnetMask);
        uint rawValue = CombineOctetValues(octets);
        return ValidateBitMask(rawValue);
    }

    private static byte[] GetOctetValues(string subnetMask)
    {
        string[] octets = subnetMask.Split('.');
        return new[]
        {
            byte.Parse(octets[0]),
            byte.Parse(octets[1]),
            byte.Parse(octets[2]),
            byte.Parse(octets[3])
        };
    }

    private static uint CombineOctetValues(ReadOnlySpan<byte> octets)
    {
        return ((uint)octets[0] << 24) | ((uint)octets[1] << 16) | ((uint)octets[2] << 8) | octets[3];
    }

    private static bool ValidateBitMask(uint mask)
    {
        uint check = 1U << 31;
        for (int shift = 0; shift < 32; shift++)
        {
            if (mask == check)
                return true;

            check |= check >> 1;
        }

        return false;
    }
}
