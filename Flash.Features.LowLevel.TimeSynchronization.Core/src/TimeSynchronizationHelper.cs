using System.Net.Sockets;
using Flash.DataModel.Suite;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Features.LowLevel.TimeSynchronization.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.TimeSynchronization.Core;

/// <summary>
/// Asks the Suite host's time server (SNTP, SoftwareSuite.Synchronization.TimeSynchronizationPort) for the time and
/// reports the instrument clock's offset. The clock itself is set by the system's time service, never by this program,
/// so a run of the backend leaves the machine's clock as it is.
/// </summary>
internal class TimeSynchronizationHelper : ITimeSynchronizationHelper
{
    private static readonly DateTime NTP_EPOCH = new(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private readonly ICacheService _cacheService;
    private readonly ICSWLogger _logger;

    public TimeSynchronizationHelper(ICacheService cacheService, ICSWLogger logger)
    {
        _cacheService = cacheService;
        _logger = logger;
    }

    public void ConfigureNtpService()
    {
        _logger.LogInfo($"Time source: Suite host {SuiteHost()} port {Port()}.");
    }

    public void SynchronizeTimeWithSuite()
    {
        try
        {
            var suiteTime = QuerySntp(SuiteHost(), Port());
            _logger.LogInfo($"Suite host time {suiteTime:O}, instrument clock offset {(DateTime.UtcNow - suiteTime).TotalMilliseconds:F0} ms.");
        }
        catch (Exception ex) when (ex is SocketException or TimeoutException)
        {
            _logger.LogWarn($"Time of the Suite host {SuiteHost()} could not be read: {ex.Message}");
        }
    }

    private string SuiteHost() => new Uri(_cacheService.GetConfigCacheItem<SuiteConnectionSettings>(ConfigCacheKey.SuiteConnectionSettings).Url).Host;

    private int Port() => _cacheService.GetApplicationSettingsConfigJson().SoftwareSuite.Synchronization.TimeSynchronizationPort;

    private static DateTime QuerySntp(string host, int port)
    {
        var request = new byte[48];
        request[0] = 0x1B; // version 3, client mode
        using var udp = new UdpClient();
        udp.Client.ReceiveTimeout = 2000;
        udp.Connect(host, port);
        udp.Send(request, request.Length);
        var remote = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
        var answer = udp.Receive(ref remote);
        ulong seconds = (ulong)answer[40] << 24 | (ulong)answer[41] << 16 | (ulong)answer[42] << 8 | answer[43];
        ulong fraction = (ulong)answer[44] << 24 | (ulong)answer[45] << 16 | (ulong)answer[46] << 8 | answer[47];
        return NTP_EPOCH.AddMilliseconds(seconds * 1000 + fraction * 1000 / 0x100000000UL);
    }
}
