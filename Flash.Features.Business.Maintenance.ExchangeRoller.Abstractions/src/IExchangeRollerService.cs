namespace Flash.Features.Business.Maintenance.ExchangeRoller.Abstractions;

/// <summary>
/// Roller exchange of the primer roller, registered by AddRollerExchanger; nothing in the program calls it yet,
/// so it offers no members (the module side is <see cref="IExchangeRollerModule"/>).
/// </summary>
public interface IExchangeRollerService
{
}
