using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Ralsatra.CommonInterfaces.Common.Models.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices.Interfaces;
using Xunit;

namespace Ralsatra.CommonInterfaces.NorvoLio.Tests
{
    [Collection(ServerCollection.Name)]
    public class RunnerTests
    {
        private readonly NorvoLioFactory _factory;

        public RunnerTests(NorvoLioFactory factory) => _factory = factory;

        [Fact]
        public void Runners_StartWithTheServer_UdpDiscoveryOnlyWhenEnabled()
        {
            _factory.CreateClient();

            Assert.True(((PeriodicRunner)_factory.Services.GetRequiredService<IMasterStatusCheckRunner>()).IsRunning);
            Assert.True(((PeriodicRunner)_factory.Services.GetRequiredService<ICachedUsersCleaner>()).IsRunning);
            Assert.True(((PeriodicRunner)_factory.Services.GetRequiredService<IDatabaseCleaner>()).IsRunning);
            Assert.False(((PeriodicRunner)_factory.Services.GetRequiredService<IUdpDiscoveryService>()).IsRunning);
        }

        [Fact]
        public async Task LinuxCommandRunner_GivesBashTheCommandTextAsWritten()
        {
            var result = await _factory.Services.GetRequiredService<ILinuxCommandRunner>().Run("printf '%s|' \"one two\" \"a\\\\b\"");

            Assert.Equal("one two|a\\b|", result.Output);
        }
    }
}
