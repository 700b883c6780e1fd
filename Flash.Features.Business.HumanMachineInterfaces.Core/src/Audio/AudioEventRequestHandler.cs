using System.Diagnostics;
using Flash.Configuration;
using Flash.Features.Business.HumanMachineInterfaces.Abstractions.Audio.Bus;
using Flash.Storages.Cache.Abstractions;
using MediatR;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.HumanMachineInterfaces.Core.Audio;

/// <summary>
/// Plays the sound file Config/Audio names for the event (with aplay); without the file it only logs.
/// </summary>
public sealed class AudioEventRequestHandler : IRequestHandler<AudioEventRequest>
{
    private readonly ICSWLogger _logger;
    private readonly ICacheService _cacheService;

    public AudioEventRequestHandler(ICSWLogger logger, ICacheService cacheService)
    {
        _logger = logger;
        _cacheService = cacheService;
    }

    public Task Handle(AudioEventRequest request, CancellationToken cancellationToken)
    {
        string file;
        try
        {
            var config = _cacheService.GetConfigCacheItem<AudioConfigJson>(ConfigCacheKey.Audio);
            file = Path.Combine(config.AudioDirectoryName, FileName(config, request.AudioEvent));
        }
        catch (Exception e)
        {
            _logger.LogWarn($"Audio {request.AudioEvent}: no audio settings ({e.Message}).");
            return Task.CompletedTask;
        }

        if (!File.Exists(file))
        {
            _logger.LogWarn($"Audio {request.AudioEvent}: file {file} not found.");
            return Task.CompletedTask;
        }

        try
        {
            Process.Start(new ProcessStartInfo("aplay", $"-q \"{file}\"") { UseShellExecute = false })?.Dispose();
        }
        catch (Exception e)
        {
            _logger.LogWarn($"Audio {request.AudioEvent}: unable to play {file} ({e.Message}).");
        }

        return Task.CompletedTask;
    }

    private static string FileName(AudioConfigJson config, AudioEvent audioEvent) => audioEvent switch
    {
        AudioEvent.Beep => config.BeepAudioFileName,
        AudioEvent.Critical => config.CriticalAudioFileName,
        AudioEvent.Error => config.ErrorAudioFileName,
        AudioEvent.Success => config.FinishedAudioFileName,
        AudioEvent.Warning => config.WarningAudioFileName,
        _ => config.WelcomeAudioFileName
    };
}
