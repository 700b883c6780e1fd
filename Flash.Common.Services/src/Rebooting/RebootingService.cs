using Flash.Common.Services.Rebooting.Abstractions;
using Microsoft.Extensions.Hosting;
using Talbetra.Flash.Common.Logger;

namespace Flash.Common.Services.Rebooting;

/// <summary>
/// Restarts the control software by stopping it: the service manager that runs it starts it again.
/// The machine itself is not rebooted.
/// </summary>
internal sealed class RebootingService : IRebootingService
{
    private readonly IHostApplicationLifetime _hostApplicationLifetime;
    private readonly ICSWLogger _logger;

    public RebootingService(IHostApplicationLifetime hostApplicationLifetime, ICSWLogger logger)
    {
        _hostApplicationLifetime = hostApplicationLifetime;
        _logger = logger;
    }

    public void RestartSoftware()
    {
        _logger.LogInfo("Restarting the control software: stopping the application.");
        _hostApplicationLifetime.StopApplication();
    }
}
