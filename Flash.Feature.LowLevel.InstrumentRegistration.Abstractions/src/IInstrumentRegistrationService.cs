namespace Flash.Feature.LowLevel.InstrumentRegistration.Abstractions;

/// <summary>
/// Makes the instrument known to the Suite it is connected to.
/// </summary>
public interface IInstrumentRegistrationService
{
    Task RegisterAsync();
}
