namespace Flash.Features.Business.HumanMachineInterfaces.Abstractions.Audio.Bus;

/// <summary>
/// The sounds the instrument plays (files named in Config/Audio).
/// </summary>
public enum AudioEvent
{
    Beep,
    Critical,
    Error,
    Success,
    Warning,
    Welcome
}
