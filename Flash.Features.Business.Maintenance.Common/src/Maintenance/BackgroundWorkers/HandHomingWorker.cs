using System;
using System.Threading;
using System.Threading.Tasks;
using Flash.DataModel.Modules;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Microsoft.Extensions.Hosting;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.BackgroundWorkers;

/// <summary>
/// Re-homes the hand while it is free: every check the hand homes when its last homing is older than
/// SystemSettings.HandHomingTimeIntervalInHours (the hand module keeps that time and decides).
/// </summary>
public class HandHomingWorker : BackgroundService
{
    private readonly IInstrumentModules _modules;
    private readonly ICSWLogger _logger;

    public HandHomingWorker(IInstrumentModules modules, ICSWLogger logger)
    {
        _modules = modules;
        _logger = logger;
    }

    public TimeSpan CheckPeriod { get; init; } = TimeSpan.FromMinutes(1);

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            await Task.Delay(CheckPeriod, stoppingToken).ContinueWith(_ => { });
            if (stoppingToken.IsCancellationRequested)
            {
                break;
            }

            try
            {
                var hand = _modules.Hand;
                if (hand.Free && !hand.IsFaulted)
                {
                    ((IModuleWithHome)hand).HomeIfNeeded();
                }
            }
            catch (Exception e)
            {
                _logger.LogException("Periodic homing of the hand failed", e);
            }
        }
    }
}
