// Stands in for the Suite host's time server: answers SNTP requests (UDP, RFC 4330) on the stand-in's
// loopback address, port Suite:TimeSynchronizationPort, with server-mode replies stamped from this
// machine's clock when each request arrives and when its reply leaves.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;

namespace SuiteServer;

public sealed class SntpResponder : BackgroundService
{
    private static readonly DateTime NtpEpoch = new(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private readonly IPEndPoint _endPoint;
    private readonly ILogger<SntpResponder> _logger;

    public SntpResponder(IPEndPoint endPoint, ILogger<SntpResponder> logger)
    {
        _endPoint = endPoint;
        _logger = logger;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var udp = new UdpClient(_endPoint);
        _logger.LogInformation("SNTP time served on udp {EndPoint}", _endPoint);
        while (!stoppingToken.IsCancellationRequested)
        {
            var request = await udp.ReceiveAsync(stoppingToken);
            var received = DateTime.UtcNow;
            if (request.Buffer.Length < 48)
            {
                continue;
            }

            var reply = new byte[48];
            reply[0] = (byte)((request.Buffer[0] & 0x38) | 4); // no leap warning, the client's version, server mode
            reply[1] = 1; // stratum 1: its own clock is the reference
            reply[2] = request.Buffer[2]; // poll interval as asked
            reply[3] = 0xEC; // precision 2^-20 s
            "LOCL"u8.CopyTo(reply.AsSpan(12));
            WriteTimestamp(reply, 16, received); // reference
            Array.Copy(request.Buffer, 40, reply, 24, 8); // originate: the client's transmit timestamp
            WriteTimestamp(reply, 32, received); // receive
            WriteTimestamp(reply, 40, DateTime.UtcNow); // transmit
            await udp.SendAsync(reply, request.RemoteEndPoint, stoppingToken);
        }
    }

    private static void WriteTimestamp(byte[] packet, int offset, DateTime time)
    {
        var ticks = (time - NtpEpoch).Ticks;
        BinaryPrimitives.WriteUInt32BigEndian(packet.AsSpan(offset), (uint)(ticks / TimeSpan.TicksPerSecond));
        BinaryPrimitives.WriteUInt32BigEndian(packet.AsSpan(offset + 4), (uint)(((ticks % TimeSpan.TicksPerSecond) << 32) / TimeSpan.TicksPerSecond));
    }
}
