using Flash.Features.Business.Maintenance.ExchangeRoller.Abstractions;

namespace Flash.Features.Business.Maintenance.ExchangeRoller.Core;

/// <summary>
/// The roller exchange service AddRollerExchanger registers (no caller yet, see <see cref="IExchangeRollerService"/>).
/// </summary>
public class ExchangeRollerService : IExchangeRollerService
{
}
