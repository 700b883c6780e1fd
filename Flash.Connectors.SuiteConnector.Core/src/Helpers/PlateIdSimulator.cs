using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Flash.Connectors.SuiteConnector.Core.Helpers;

/// <summary>
/// This class follows a published solution to generate a GUID of "type 1"
/// according to https://de.wikipedia.org/wiki/Universally_Unique_Identifier (the section 'Timestamp and MAC address').
/// In UUID version 1, the timestamp is represented in the lower 60 bits of a 128-bit UUID, starting with time_low at the lowest order.
/// A partner has provided an implementation that generates IDs similar to the published example, however they do not generate a fully correct UUID
/// therefore we had to adapt the given code.
///
/// The instrument shall provide a 'unique' ID and it is meant to only generate a valid id for now. The connection to the suite is TLS based and the iframe will only
/// accept 'UUID encoded secrets'. For this, this class provides a very simple way of achieving that. It does not pretend to be everything a UUID shall be.
///
/// This class has been extended to have a singleton instance, in order to evaluate the MAC address a single time and reuse it between different plate IDs.
/// </summary>
public sealed class PlateIdSimulator
{
    private static readonly Lazy<PlateIdSimulator> lazy = new(() => new PlateIdSimulator());
    private static readonly DateTime _epoch = new DateTime(1970,1,1,0,0,0, DateTimeKind.Utc);

    private readonly string _macAddress;
    private int _clockSeq;
    private long _lastTime;

    /// <summary>
    /// Instantiation of an instance of this simulator, so that only a single instance shall be used/instantiated.
    /// It evaluates the MAC address of the device and stores it to create IDs accordingly.
    /// </summary>
    private PlateIdSimulator()
    {
        using (var csp = new RNGCryptoServiceProvider())
        {
            byte[] data = new byte[8];
            csp.GetBytes(data);
            long randomLong = BitConverter.ToInt64(data, 0);
            _clockSeq = (int)(((randomLong >> 32) | ((randomLong & 0xFFFF) << 8)) & 0x3FFF);
        }
        _lastTime = GetUnixTimeMilliseconds();
        _macAddress = GetDefaultMacAddress();
    }

    /// <summary>
    /// Singleton pattern. A instance shall be used.
    /// </summary>
    public static PlateIdSimulator Instance => lazy.Value;

    /// <summary>
    /// This function generates a new plate ID.
    /// </summary>
    /// <returns>The generated plate ID in lower case.</returns>
    /// <exception cref="InvalidOperationException">No ethernet device is connected.</exception>
    public static string Generate()
    {
        long time = GetUnixTimeMilliseconds();
        long nano = 0;
        if (time <= Instance._lastTime)
        {
            Instance._clockSeq = Instance._clockSeq + 1 & 0x3FFF;
        }
        Instance._lastTime = time;
        time += 12219292800000;
        byte[] timeBytes = new byte[10];
        long timeLow = (((time & 0xFFFFFFF) * 10000) + nano) % 0x100000000L;
        long timeMid = (((time / 0x100000000L) * 10000) & 0xFFFFFFF);

        timeBytes[0] = (byte)((timeLow >> (8*3)) & 0xFF);
        timeBytes[1] = (byte)((timeLow >> (8*2)) & 0xFF);
        timeBytes[2] = (byte)((timeLow >> (8*1)) & 0xFF);
        timeBytes[3] = (byte)((timeLow >> (8*0)) & 0xFF);
        timeBytes[4] = (byte)((timeMid >> (8*1)) & 0xFF);
        timeBytes[5] = (byte)((timeMid >> (8*0)) & 0xFF);
        timeBytes[6] = (byte)(((timeMid >> (8*3)) & 0xF) | (1 << 4)); // version
        timeBytes[7] = (byte)((timeMid >> (8*2)) & 0xFF);
        timeBytes[8] = (byte)(((Instance._clockSeq >> (8*1)) & 0x3F) | 0x80); // variant
        timeBytes[9] = (byte)((Instance._clockSeq >> (8*0)) & 0xFF);

        var id = new StringBuilder();
        id.AppendFormat("{0:x2}{1:x2}", timeBytes[0], timeBytes[1]);
        id.AppendFormat("{0:x2}{1:x2}-", timeBytes[2], timeBytes[3]);
        id.AppendFormat("{0:x2}{1:x2}-", timeBytes[4], timeBytes[5]);
        id.AppendFormat("{0:x2}{1:x2}-", timeBytes[6], timeBytes[7]);
        id.AppendFormat("{0:x2}{1:x2}-", timeBytes[8], timeBytes[9]); // This part represents the clock id used to identify two different timestamps that are separated only by nanoseconds.
        id.Append(Instance._macAddress);

        return id.ToString().ToLower();
    }

    private static string GetDefaultMacAddress()
    {
        NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

        NetworkInterface? networkInterface = nics.FirstOrDefault(intf => intf.NetworkInterfaceType == NetworkInterfaceType.Ethernet);

        if (networkInterface == null)
        {
            throw new InvalidOperationException("there is no ethernet device connected to this instrument ");
        }

        return networkInterface.GetPhysicalAddress().ToString();
    }

    private static long GetUnixTimeMilliseconds()
    {
        return (long)(DateTime.UtcNow - _epoch).TotalMilliseconds;
    }
}
