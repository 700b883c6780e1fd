using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices
{
    /// <summary>
    /// Discovery of NorvoLio instances over UDP, on the loopback address only: every period it sends
    /// "Hello, I am IDP" and answers the hellos it receives with its master settings; an answer from a
    /// proxy sets that proxy's master as this instance's master (while it has none).
    /// </summary>
    public class UdpDiscoveryService : PeriodicRunner, IUdpDiscoveryService
    {
        public const int DISCOVERY_PORT = 47047;
        private const string HELLO = "Hello, I am IDP";

        private readonly IServiceScopeFactory _scopeFactory;
        private readonly HostedServiceSettings _settings;
        private UdpClient _client;

        public UdpDiscoveryService(IServiceScopeFactory scopeFactory, IOptions<HostedServiceSettings> settings, ILogger<HostedServiceBase> logger)
            : base(logger)
        {
            _scopeFactory = scopeFactory;
            _settings = settings.Value;
        }

        protected override string ServiceName => "UDP discovery";

        protected override int IntervalInSeconds => _settings.UdpDiscovery;

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            if (_client == null)
            {
                _client = new UdpClient();
                _client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _client.Client.Bind(new IPEndPoint(IPAddress.Loopback, DISCOVERY_PORT));
                _ = Listen(_client, cancellationToken);
            }

            await Send(new DiscoveryMessage { Message = HELLO, IsResponse = false }, new IPEndPoint(IPAddress.Loopback, DISCOVERY_PORT));
        }

        private async Task Listen(UdpClient client, CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    var received = await client.ReceiveAsync(cancellationToken);
                    try
                    {
                        await Handle(JsonConvert.DeserializeObject<DiscoveryMessage>(Encoding.UTF8.GetString(received.Buffer)), received.RemoteEndPoint);
                    }
                    catch (Exception e)
                    {
                        Logger.LogWarning(e, "Discovery message could not be handled");
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                client.Dispose();
                if (_client == client)
                {
                    _client = null;
                }
            }
        }

        private async Task Handle(DiscoveryMessage message, IPEndPoint sender)
        {
            if (message?.Message != HELLO)
            {
                return;
            }

            using var scope = _scopeFactory.CreateScope();
            if (message.IsResponse == true)
            {
                await scope.ServiceProvider.GetRequiredService<IDiscoveredUrlResolver>().ResolveUrl(message, MasterUrlManager.Get().Host);
            }
            else
            {
                await Send(await scope.ServiceProvider.GetRequiredService<IDiscoveryResponseProvider>().GetResponseMessage(), sender);
            }
        }

        private async Task Send(DiscoveryMessage message, IPEndPoint target)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
            using var sender = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            await sender.SendAsync(bytes, bytes.Length, target);
        }
    }
}
